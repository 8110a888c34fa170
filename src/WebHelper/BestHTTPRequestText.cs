/*
 * Prepare must run first: it stores the callback and builds the request. SetRawData can then
 * attach an encoded body, and Send starts the request. When BestHTTP finishes,
 * UpdateDefines.OnBestHTTPReceived decides success, and the callback gets either the body text or
 * the error text.
 */
using System;
using System.Text;
using BestHTTP;
using Common;
using UpdateSystem;

namespace WebHelper
{
    /// <summary>
    /// 文本请求（BestHTTP）：回调状态、是否有响应、状态码和文本。
    /// </summary>
    public class BestHTTPRequestText
    {
        public delegate void OnReceivedCallback(CommonStateCode state, bool response, int code, string message);

        HTTPRequest m_Request;
        OnReceivedCallback m_OnReceived;

        public void Prepare(string url, int methodType, bool isKeepAlive, bool disableCache, OnReceivedCallback onReceived)
        {
            m_OnReceived = onReceived;
            Uri uri;
            // A relative or malformed URL creates no request; SetRawData then does nothing, and
            // Send reports failure through the callback.
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return;
            }
            m_Request = new HTTPRequest(uri, (HTTPMethods)methodType, OnRequestFinished);
            m_Request.IsKeepAlive = isKeepAlive;
            m_Request.DisableCache = disableCache;
        }

        public void SetRawData(string data, bool utf8, bool withBOM)
        {
            if (m_Request == null)
            {
                return;
            }
            // With utf8 and withBOM the three UTF-8 preamble bytes come first, so "Hi" becomes 5
            // bytes; ASCII has no preamble and turns non-ASCII characters into '?'.
            Encoding encoding = utf8 ? new UTF8Encoding(withBOM) : Encoding.ASCII;
            byte[] preamble = encoding.GetPreamble();
            byte[] body = encoding.GetBytes(data ?? string.Empty);
            byte[] raw = new byte[preamble.Length + body.Length];
            preamble.CopyTo(raw, 0);
            body.CopyTo(raw, preamble.Length);
            m_Request.RawData = raw;
        }

        public void Send()
        {
            if (m_Request == null)
            {
                m_OnReceived(CommonStateCode.Failed, false, 0, "Uri.TryCreate failed");
                return;
            }
            m_Request.Send();
        }

        void OnRequestFinished(HTTPRequest request, HTTPResponse response)
        {
            // A null error means success and the body text is passed on; otherwise the error
            // replaces the text, and a missing response gives code 0.
            string error = UpdateDefines.OnBestHTTPReceived(request);
            m_OnReceived(error == null ? CommonStateCode.Success : CommonStateCode.Failed,
                response != null,
                response != null ? response.StatusCode : 0,
                error == null ? response.DataAsText : error);
        }
    }
}
