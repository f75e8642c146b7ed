/*
 * Provides the game's HTTP access through coroutines run on the static mono behaviour, which must
 * be assigned before any request starts. GetCurrentTime fetches server time and, until one fetch
 * succeeds, a web config; LoadData and SaveData post player data to one of five numbered hosts
 * picked from a hash of the user ID. DoPostToSvr appends the appid, openid and token fields to its
 * form, and callbacks get a status code plus the response text.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using GameCore;
using GameLogic;

public class UniHttp
{
    private static UniHttp _Instance = null;
    /// <summary>
    /// Created lazily on first access; the constructor installs the certificate check, so touching
    /// Instance first sets the process-wide ServicePointManager callback.
    /// </summary>
    public static UniHttp Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new UniHttp();
            }
            return _Instance;
        }
    }

    public string appid = "miraTo";
    public string openid = "123123";
    public string token = "";

    public static readonly string m_cloudLoginURL = "https://sliceup{0}.cloudsave.example/h5/data/load_cloud_data.php";
    public static readonly string m_cloudDataSaveURL = "https://sliceup{0}.cloudsave.example/h5/data/save_cloud_data.php";

    public static string m_serverTimeURL = "https://sliceup{0}.cloudsave.example/h5/data/get_time.php";

    public static string m_webCfgURL = "https://sliceup{0}.cloudsave.example/h5/miraTo/slice_cfg.cfg";

    public static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

    public UniHttp()
    {
        ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
    }


    /// <summary>
    /// 验证回调函数
    /// </summary>
    private bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        // Accepts a server certificate only when the TLS layer reported no policy errors.
        return sslPolicyErrors == SslPolicyErrors.None;
    }

    public void GetCurrentTime(Action<int, string> action)
    {

        // The URL templates are overwritten with their formatted form, so the flag keeps them from
        // being formatted twice; each template picks its own host independently.
        if (!m_bInitServerTimeURL)
        {
            m_bInitServerTimeURL = true;
            System.Random rd = new System.Random();
            // Next(100) gives 0 to 99, so % 5 + 1 yields 1 to 5; for example 37 maps to 3.
            m_serverTimeURL = string.Format(m_serverTimeURL, rd.Next(100) % 5 + 1);
            m_webCfgURL = string.Format(m_webCfgURL, rd.Next(100) % 5 + 1);
        }


        mono.StartCoroutine(Instance.DoGetToSvr(m_serverTimeURL, action));

        // The config is requested until a fetch succeeds, because m_bInit is set only when the GET
        // reports 0; a failed attempt is retried on the next call.
        if (!GameLogic.PlayerData.Instance.web.m_bInit)
        {
            mono.StartCoroutine(Instance.DoGetToSvr(m_webCfgURL, (int x, string code) =>
            {
                if (x >= 0)
                {
                    GameLogic.PlayerData.Instance.LoadWebCfg(code);
                    GameLogic.PlayerData.Instance.web.m_bInit = true;
                }
            }));
        }

    }

    /// <summary>
    /// Uses Dictionary.Add, so a param that already holds appid, openid or token throws
    /// ArgumentException.
    /// </summary>
    public void SetupPost(Dictionary<string, string> param)
    {
        param.Add("appid", appid);
        param.Add("openid", openid);
        param.Add("token", token);
    }

    public static int m_curServerTimeStamp = 0;
    public static float m_unityStartUpSpan = 0f;
    public static bool m_bInitServerTimeURL = false;

    /// <summary>
    /// Collects received chunks into a memory stream and returns them as one array; an empty chunk
    /// returns false, which makes UnityWebRequest abort the download, and progress reports 0 until
    /// done, then 1.
    /// </summary>
    class CastleDownloadHandler : DownloadHandlerScript
    {
        MemoryStream ms = new MemoryStream();
        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            if (data == null || data.Length < 1)
            {
                return false;
            }

            ms.Write(data, 0, dataLength);
            return true;
        }

        protected override byte[] GetData()
        {
            return ms.ToArray();
        }

        protected override float GetProgress()
        {
            if (this.isDone)
                return 1.0f;

            return 0f;
        }

        protected override void CompleteContent()
        {
            base.CompleteContent();
        }
    }

    private IEnumerator DoGetToSvr(string url, Action<int, string> callback)
    {
        UnityWebRequest req = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET);

        req.downloadHandler = new DownloadHandlerBuffer();

        yield return req.SendWebRequest();

        // HTTP and network errors report -1 with body "0", like a completed non-200 reply; only a
        // 200 reply reports 0.
        if (req.isHttpError == true)
		{
            callback?.Invoke(-1, "0");
        }
        else if (req.isNetworkError == true)
        {
            callback?.Invoke(-1, "0");
        }
        else if(req.responseCode == 200)
        {
            callback?.Invoke(0, req.downloadHandler.text);
        }
		else
		{
            callback?.Invoke(-1, "0");
        }
    }

    private IEnumerator DoPostToSvr(string url, Dictionary<string, string> param, Action<int, string> callback)
    {
        // param is modified in place, and since the three fields are always added, the serialized
        // body is never null here.
        SetupPost(param);

        UnityWebRequest req = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);

        byte[] data = null;
        if (param != null && param.Count > 0)
        {
            data = UnityWebRequest.SerializeSimpleForm(param);
        }

        UploadHandler uplodHander = new UploadHandlerRaw(data);
        uplodHander.contentType = "application/x-www-form-urlencoded";
        req.uploadHandler = uplodHander;

        req.downloadHandler = new DownloadHandlerBuffer();

        yield return req.SendWebRequest();

        // Status codes: 102 HTTP error, 101 network error, 103 any other non-200 reply, 0 success
        // with the body text; failures pass an empty string.
        if (req.isHttpError == true)
        {
            callback?.Invoke(102, "");
        }
        else if (req.isNetworkError == true)
        {
            callback?.Invoke(101, "");
        }
        else if (req.responseCode == 200)
        {
            callback?.Invoke(0, req.downloadHandler.text);
        } 
		else
		{
            callback?.Invoke(103, "");
        }

    }

    protected static byte[] GetBytes(string str)
    {
        return Encoding.UTF8.GetBytes(str);
    }

    /// <summary>
    /// Same as DoPostToSvr without the appid, openid and token fields, and it invokes callback
    /// without a null check, so callback must be non-null.
    /// </summary>
    private IEnumerator DoPost(string url, Dictionary<string, string> param, Action<int, string> callback)
    {
        UnityWebRequest req = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);

        byte[] data = null;
        if (param != null && param.Count > 0)
        {
            data = UnityWebRequest.SerializeSimpleForm(param);
        }

        UploadHandler uplodHander = new UploadHandlerRaw(data);
        uplodHander.contentType = "application/x-www-form-urlencoded";
        req.uploadHandler = uplodHander;

        req.downloadHandler = new DownloadHandlerBuffer();

        yield return req.SendWebRequest();

        if (req.isHttpError == true)
        {
            callback.Invoke(102, "");
        }
        else if (req.isNetworkError == true)
        {
            callback.Invoke(101, "");
        }
        else if (req.responseCode == 200)
        {
            callback.Invoke(0, req.downloadHandler.text);
        }
		else
		{
            callback.Invoke(103, "");
        }

    }


    static public  void LoadData(Action<int, string> callback)
    {
        // An empty URL means SetPlayerURL has not yet succeeded, so it is retried here.
        if (m_currentLoadURL.Length == 0)
            SetPlayerURL();

        // A non-empty PlayerPrefs string stored under the load URL as key is returned at once with
        // code 0 and no request; otherwise an empty form, filled by SetupPost, is posted.
        string sLoad = PlayerPrefs.GetString(m_currentLoadURL);
        if (string.IsNullOrEmpty(sLoad))
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            mono.StartCoroutine(Instance.DoPostToSvr(m_currentLoadURL, param, callback));
        }
        else
        {
            callback.Invoke(0, sLoad);
        }
    }

    static public void SetPlayerURL()
    {
        // With no GameDataMgr the URLs stay empty and the next LoadData or SaveData tries again.
        if (GameDataMgr.Instance == null)
            return;

        SHA1CryptoServiceProvider sha1Hasher = new SHA1CryptoServiceProvider();
        UTF8Encoding encoding = new UTF8Encoding();

        string s3 = CSingleton<GameDataMgr>.Instance.userData.userID;

        byte[] data = encoding.GetBytes(s3);
        byte[] result = sha1Hasher.ComputeHash(data);
        int value = 0;

        // Sums the 20 SHA-1 bytes; a sum of 2603 gives 2603 % 5 + 1 = 4, so a given user ID always
        // maps to the same host for both load and save.
        foreach (byte b in result)
        {
            value += b;
        }

        m_currentSaveURL = string.Format(m_cloudDataSaveURL, (int)(value % 5 + 1));
        m_currentLoadURL = string.Format(m_cloudLoginURL, (int)(value % 5 + 1));
    }

    static public  void SaveData(string json, Action<int, string> callback = null)
    {
        if (m_currentSaveURL.Length == 0)
            SetPlayerURL();

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("data", json);
        mono.StartCoroutine(Instance.DoPostToSvr(m_currentSaveURL, param, callback));
    }

    static public MonoBehaviour mono;
    public static string m_currentSaveURL = "";
    public static string m_currentLoadURL = "";

    public int GetServerCurTime()
    {
        if (m_curServerTimeStamp == 0)
            return 0;

        // Elapsed real time is truncated to whole seconds: stamp 1000, realtime 50.7, span 10.2
        // gives 1000 + 40 = 1040.
        int nCurTime = (int)(m_curServerTimeStamp + (int)(Time.realtimeSinceStartup - m_unityStartUpSpan));

        return nCurTime;
    }

    public void CheckTimeStamp()
    {
    }

}
