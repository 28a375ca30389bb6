using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using fastJSON;

/// <summary>
/// The game's own server (its address comes from the config's ServerURL): verifies Google Play receipts.
/// </summary>
public static class FComboServer {

    public static event Action ServerURLUpdatedEvent;

    private static string mRootURL;
    public static string RootURL {
        get { return mRootURL; }
        set {
            if(mRootURL == value) {
                return;
            }
            mRootURL = value;
            if(ServerURLUpdatedEvent != null) {
                ServerURLUpdatedEvent();
            }
        }
    }

    /// <summary>
    /// Posts the purchase (Google's purchase JSON and its signature, form-encoded as purchaseData and signature)
    /// to RootURL/VerifyPlayReceipt. A valid receipt is answered with status 200 and
    /// {"Valid": true, "StoreID": "the pack's store id", "IsRestore": true if the server had seen it before};
    /// anything else (no answer, another status, Valid false) fails.
    /// </summary>
    public static void VerifyPlayReceipt(string purchaseData, string signature, Action<string, bool> onSuccess, Action onFailure)
    {
        string body = "purchaseData=" + Uri.EscapeDataString(purchaseData) + "&signature=" + Uri.EscapeDataString(signature);
        HTTP.Request request = new HTTP.Request("POST", RootURL.TrimEnd('/') + "/VerifyPlayReceipt", Encoding.UTF8.GetBytes(body));
        request.Send();
        FPluginRelay.Instance.StartCoroutine(WaitForVerification(request, onSuccess, onFailure));
    }

    private static IEnumerator WaitForVerification(HTTP.Request request, Action<string, bool> onSuccess, Action onFailure)
    {
        while(!request.isDone) {
            yield return null;
        }

        if(request.exception != null || request.response.status != 200) {
            onFailure();
            yield break;
        }

        Dictionary<string, object> answer = JSON.Instance.Parse(Encoding.UTF8.GetString(request.response.Bytes)) as Dictionary<string, object>;
        bool valid = false;
        bool isRestore = false;
        if(answer != null) {
            bool.TryParse(answer.GetStringValue("Valid"), out valid);
            bool.TryParse(answer.GetStringValue("IsRestore"), out isRestore);
        }

        if(!valid) {
            onFailure();
            yield break;
        }
        onSuccess(answer.GetStringValue("StoreID"), isRestore);
    }
}
