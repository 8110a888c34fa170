/*
 * Runs HTTP GET and POST requests as coroutines, each given a new integer id so callers can cancel
 * it. Each request uses BestHTTP or UnityWebRequest, chosen by UpdateDefines.useBestHTTP. When it
 * ends, the id is removed and callback(result, error) is called, with result null unless the
 * request succeeded. Cancelling stops the coroutine, so that request's callback is never called.
 */
using UnityEngine;
using System.Collections;
using UnityCommon;
using System;
using System.Collections.Generic;
using Common;
using UnityEngine.UI;
using UnityEngine.Networking;
using WebHelper;

namespace UpdateSystem
{
    public class WWWRequest : UnityCommon.SharedSingletonBehaviour<WWWRequest>
    {
        /// <summary>
        /// Affects only the UnityWebRequest branches; the BestHTTP branches log nothing extra.
        /// </summary>
        public static bool enableLog = false;
        /// <summary>
        /// Incremented before each use, so the first request id is 1.
        /// </summary>
        int m_guid = 0;
        Dictionary<int, Coroutine> m_Requests = new Dictionary<int, Coroutine>();

        public int HttpPostRequest(string url, Dictionary<string, string> postData, Action<string, string> callback = null)
        {
            m_guid += 1;
            var cor = StartCoroutine(Post(m_guid, url, postData, callback));
            // The caller keeps the returned id to pass to CancelHttpRequest.
            m_Requests.Add(m_guid, cor);
            return m_guid;
        }
        public int HttpGetRequest(string url, Action<string, string> callback = null)
        {
            m_guid += 1;
            var cor = StartCoroutine(Get(m_guid, url, callback));
            m_Requests.Add(m_guid, cor);
            return m_guid;
        }

        IEnumerator Post(int guid, string url, Dictionary<string, string> postData, Action<string, string> callback = null)
        {
            string result = null;
            string request_err = null;
            if (UpdateDefines.useBestHTTP)
            {
                System.Uri uri;
                if (System.Uri.TryCreate(url, System.UriKind.RelativeOrAbsolute, out uri))
                {
                    BestHTTP.HTTPRequest www = new BestHTTP.HTTPRequest(uri, BestHTTP.HTTPMethods.Post);
                    // With null postData the BestHTTP request is sent without fields. The
                    // UnityWebRequest branch always posts a form, which may be empty.
                    if (postData != null)
                    {
                        var form = new UnityEngine.WWWForm();

                        foreach (var kv in postData)
                        {
                            form.AddField(kv.Key, kv.Value);
                        }

                        www.SetFields(form);
                    }
                    www.Send();
                    yield return www;
                    // The helper returns an error string; null or empty means success, and only
                    // then is the response text read.
                    request_err = UpdateDefines.OnBestHTTPReceived(www);
                    if (string.IsNullOrEmpty(request_err))
                    {
                        result = www.Response.DataAsText;
                    }
                }
                else
                {
                    // A URL that cannot be parsed fails at once, and no request is sent.
                    request_err = string.Format("Uri.TryCreate failed {0}", url);
                }
            }
            else
            {
                UnityEngine.WWWForm form = new WWWForm();
                if (postData != null)
                {
                    foreach (var kv in postData)
                    {
                        form.AddField(kv.Key, kv.Value);
                    }
                }

                if (enableLog)
                {
                    Debug.LogFormat("UnityWebRequest.Post url={0} form={1} begin", url, form.ToString());
                }
                using (UnityWebRequest www = UnityWebRequest.Post(url, form))
                {
                    // Both UnityWebRequest branches use the shared webRequestTimeout.
                    www.timeout = UpdateDefines.webRequestTimeout;
                    yield return www.Send();
                    // On failure, the helper fills request_err and result stays null.
                    if (UpdateDefines.IsUnityWebRequestFinishOK(www, url, out request_err))
                    {
                        result = www.downloadHandler.text;
                    }
                }

                if (enableLog)
                {
                    Debug.LogFormat("UnityWebRequest.Post url={0} form={1} error={2} end", url, form.ToString(),
                        string.IsNullOrEmpty(request_err) ? string.Empty : request_err);
                }
            }
            
            // Any non-null error is logged, including an empty one.
            if (request_err != null)
            {
                Debug.LogErrorFormat("error is :{0}", request_err);
            }
            // The id is removed before the callback runs, so cancelling this id from inside the
            // callback does nothing.
            m_Requests.Remove(guid);
            if (callback != null)
            {
                callback(result, request_err);
            }
        }

        /// <summary>
        /// Follows the same flow as Post without a body: it gets the response text or an error,
        /// then removes its id and calls the callback.
        /// </summary>
        IEnumerator Get(int guid, string url, Action<string, string> callback = null)
        {
            string request_err = null;
            string result = null;
            if (UpdateDefines.useBestHTTP)
            {
                System.Uri uri;
                if (System.Uri.TryCreate(url, System.UriKind.RelativeOrAbsolute, out uri))
                {
                    BestHTTP.HTTPRequest www = new BestHTTP.HTTPRequest(uri, BestHTTP.HTTPMethods.Get);
                    www.Send();
                    yield return www;
                    request_err = UpdateDefines.OnBestHTTPReceived(www);
                    if (string.IsNullOrEmpty(request_err))
                    {
                        result = www.Response.DataAsText;
                    }
                }
                else
                {
                    request_err = string.Format("Uri.TryCreate failed {0}", url);
                }
            }
            else
            {
                if (enableLog)
                {
                    Debug.LogFormat("UnityWebRequest.Get url={0} begin", url);
                }
                using (UnityWebRequest www = UnityWebRequest.Get(url))
                {
                    www.timeout = UpdateDefines.webRequestTimeout;
                    yield return www.Send();
                    if (UpdateDefines.IsUnityWebRequestFinishOK(www, url, out request_err))
                    {
                        result = www.downloadHandler.text;
                    }
                }
                if (enableLog)
                {
                    Debug.LogFormat("UnityWebRequest.Get url={0} error={1} end", url,
                        string.IsNullOrEmpty(request_err) ? string.Empty : request_err);
                }
            }
            
            // As in Post, the id is removed before the callback. Get does not log errors itself.
            m_Requests.Remove(guid);
            if (callback != null)
            {
                callback(result, request_err);
            }
        }

        /// <summary>
        /// An unknown or finished id is ignored. A cancelled request never calls its callback.
        /// </summary>
        public void CancelHttpRequest(int id)
        {
            Coroutine cor = null;
            if (m_Requests.TryGetValue(id, out cor))
            {
                this.StopCoroutine(cor);
                m_Requests.Remove(id);
            }
        }

        /// <summary>
        /// Stops every coroutine on this component, so all pending callbacks are dropped along with
        /// the id map.
        /// </summary>
        public void CancelAllHttpRequest()
        {
            m_Requests.Clear();
            this.StopAllCoroutines();
        }
    }
}
