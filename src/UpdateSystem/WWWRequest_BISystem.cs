/*
 * Sends POST requests through the WWWRequest singleton with an empty callback. The result and any
 * error are dropped, and the request id is not returned, so these posts cannot be cancelled
 * individually.
 */
using System;
using System.Collections.Generic;
using UnityCommon;
using UnityEngine;

namespace UpdateSystem
{
    public class WWWRequest_BISystem : UnityCommon.SharedSingletonBehaviour<WWWRequest_BISystem>
    {
        public void HttpPostRequest(String url, Dictionary<string, string> postData)
        {
            SharedSingletonBehaviour<WWWRequest>.Instance.HttpPostRequest(url, postData, BISystem_Callback);
        }

        void BISystem_Callback(string result, string error)
        {

        }
    }
}
