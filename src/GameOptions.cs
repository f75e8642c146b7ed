using GameCore;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using System.IO;

public class GameOptions : IGameOptions
{
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	public static void OnGameStartUp()
	{
		if (!string.IsNullOrEmpty(GameUtility.ReadonlyPath))
		{
			return ;
		}
		GameUtility.Init(new GameOptions());
	}

	public string GetReadonlyPath()
	{
		return Application.streamingAssetsPath + "/";
	}

	public string GetWritablePath()
	{
		return Application.persistentDataPath + "/";
	}

	public bool IsDebugMode()
	{
		#if BUILD_RELEASE
		return false;
		#else
		return true;
		#endif
	}

	public bool IsEditorMode()
	{
		#if UNITY_EDITOR
		return true;
		#else
		return false;
		#endif
	}

	public string GetPlatform()
	{
		#if UNITY_IOS
		return "ios";
		#elif UNITY_ANDROID
		return "android";
		#elif UNITY_WEBGL
		return "web";
		#else
		return "win";
		#endif
	}

	public static string abUri
	{
		get
		{
			string uri = string.Format("{0}ab/{1}/", GameUtility.WritablePath, GameUtility.Platform);
			Directory.CreateDirectory(uri);
			return uri;
		}
	}

	public void OnAssetbundleSetup()
	{
		AbUtility.SetAbUri(abUri);
		AbUtility.SetExtension(".ab");
		ABLoadData.MAX_BUNDLE_ASYNC_NUM = Mathf.Clamp(512, 4, 8);
		ABLoadData.MAX_ASSET_ASYNC_NUM = ABLoadData.MAX_BUNDLE_ASYNC_NUM;
		ServicePointManager.ServerCertificateValidationCallback += delegate (object o, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
		{
			return errors == SslPolicyErrors.None;
		};
		ServicePointManager.DefaultConnectionLimit = 512;
	}

	public void OnGameSetup()
	{
		GameSettings.c_isLandscape = false;
		GameSettings.c_FPS = 60;
		GameSettings.c_resolution = new Vector2(750, 1334);
	}
}
