/*
 * Issues an HTTP GET as soon as it is constructed and reports the outcome through callbacks. A
 * coroutine hosted on FPluginRelay.Instance polls the request once per frame until it is done. It
 * then calls the failure handler with the exception text or the non-200 status code, or otherwise
 * calls the success handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FHttpRequest
{
    protected HTTP.Request mRequest;
    
    protected Action<HTTP.Request> mSuccessHandler;
    protected Action<string, HTTP.Request> mFailureHandler;
    
    public FHttpRequest(string url, Action<HTTP.Request> successHandler, Action<string, HTTP.Request> failureHandler)
    {
        mRequest = new HTTP.Request("GET", url);
        mRequest.Send();
        
        mSuccessHandler = successHandler;
        mFailureHandler = failureHandler;
        // The handlers are stored before StartCoroutine because a coroutine runs up to its first
        // yield immediately, so a request that is already done reports at once.
        FPluginRelay.Instance.StartCoroutine(WaitTilDone());
    }
    
    public IEnumerator WaitTilDone()
    {
        while (!mRequest.isDone) {
            yield return null;
        }
        
        if (mRequest.exception != null) {
            string msg = mRequest.exception.ToString();
            if (mFailureHandler != null) {
                mFailureHandler(msg, mRequest);
            }
            yield break;
        }
        
        // Any status other than 200, including other 2xx codes, counts as failure; a 404, for
        // example, passes the message "404".
        if (mRequest.response.status != 200) {
            string msg = mRequest.response.status.ToString();
            if (mFailureHandler != null) {
                mFailureHandler(msg, mRequest);
            }
            yield break;
        }
        
        if (mSuccessHandler != null) {
            mSuccessHandler(mRequest);
        }
    }
}
