/*
 * Creates a persistent GameObject named _GoogleSdk that carries this component, and turns its
 * string callbacks into calls on the Sdk_GooglePay it was given. Init success, consume success and
 * purchase notifications are acted on; the other callbacks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using JSONParser = TinyJson.JSON.JSONParser;
using GameCore;
using GameLogic;

public class GooglePayListener : MonoBehaviour
{
    private Sdk_GooglePay target;

 
    public static GooglePayListener Init(Sdk_GooglePay target)
    {
        var obj = new GameObject("_GoogleSdk");
        GameObject.DontDestroyOnLoad(obj);
        var listener = obj.AddComponent<GooglePayListener>();
        listener.target = target;
        return listener;
    }
	public void OnInitFail(string msg)
	{
       
	}

    public void OnInitSuc(string msg)
	{
        target.OnInit(true);
	}

	public void OnLog(string msg)
	{
       
	}

	public void OnConsumeSuc(string msg)
	{
        target.SetGoogleSKUS();
		CSingleton<PlayerData>.Instance.OnRechargeSuccess(msg);
	}

	public void OnConsumeFail(string msg)
	{
       
	}

    public void OnPayException(string msg)
	{
	}

    /// <summary>
    /// The payload is a JSON object whose purchaseData field holds a second JSON string; a
    /// non-empty one is parsed again and its productId is reported as paid, while an empty one is
    /// reported as a failed payment.
    /// </summary>
    public void OnPayNotify(string json)
	{
        var rtn = JSONParser.FromJson<Dictionary<string, object>>(json);
        string purchaseData = (string)rtn["purchaseData"];
        if (!string.IsNullOrEmpty(purchaseData))
        {
            var data = JSONParser.FromJson<Dictionary<string, object>>(purchaseData);
            var goodsId = (string)data["productId"];
            target.OnPaySuc(goodsId);
        }
        else
        {
            target.OnPayFail();
        }
            
	}

    public void OnPayFinish(string json)
	{
	}
    public void OnPayFail(string msg)
	{
	}
}
