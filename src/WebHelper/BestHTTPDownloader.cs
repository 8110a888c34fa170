/*
 * Downloads one URL with BestHTTP and writes the whole response body to the save path, rejecting
 * it when a known size does not match. Init parses the absolute URL and keeps the path, SetFileCRC
 * keeps the expected size, and RequestDownload sends a GET with the update timeout. The result is
 * settled once, either by the request's callback or by the first read of StateCode or LastError
 * after the request has finished. StateCode stays -1 until then, then becomes 0 on success or 1
 * with LastError set.
 */
using System;
using System.IO;
using BestHTTP;
using Common;
using UpdateSystem;

namespace WebHelper
{
    /// <summary>
    /// 下载一个文件到 savePath（BestHTTP），检查大小。
    /// </summary>
    public class BestHTTPDownloader
    {
        Uri m_Uri;
        string m_SavePath;
        long m_FileSize;
        bool m_Completed;
        int m_StateCode = -1;
        string m_LastError;

        public HTTPRequest CurrentRequest { get; private set; }

        public int StateCode
        {
            get { Complete(); return m_StateCode; }
        }

        public string LastError
        {
            get { Complete(); return m_LastError; }
        }

        public bool Init(string url, string savePath, object extra)
        {
            m_SavePath = savePath;
            return Uri.TryCreate(url, UriKind.Absolute, out m_Uri);
        }

        public void SetFileCRC(long fileSize, object crc)
        {
            m_FileSize = fileSize;
        }

        public void RequestDownload(int streamSize, bool flag)
        {
            CurrentRequest = new HTTPRequest(m_Uri, HTTPMethods.Get, (req, resp) => Complete());
            CurrentRequest.Timeout = TimeSpan.FromSeconds(UpdateDefines.downloadAssetbundleTimeout);
            CurrentRequest.Send();
        }

        // 请求结束后（回调或查询状态时）写文件，只做一次
        void Complete()
        {
            // MoveNext on a BestHTTP request is true while it is still running, so a poll before
            // the end leaves everything unset; m_Completed keeps the callback and later reads from
            // writing the file twice.
            if (m_Completed || CurrentRequest == null || CurrentRequest.MoveNext())
            {
                return;
            }
            m_Completed = true;
            // A null result is taken as success; any returned text becomes the error and skips the
            // write.
            m_LastError = UpdateDefines.OnBestHTTPReceived(CurrentRequest);
            if (m_LastError == null)
            {
                byte[] data = CurrentRequest.Response.Data;
                // A size of zero or less skips the check; with 1024 expected and 1000 received,
                // the error is set and nothing is written.
                if (m_FileSize > 0 && data.Length != m_FileSize)
                {
                    m_LastError = string.Format("wrong filesize {0} {1} != {2}", m_Uri, m_FileSize, data.Length);
                }
                else
                {
                    try
                    {
                        FileHelper.CheckFileSavePath(m_SavePath);
                        File.WriteAllBytes(m_SavePath, data);
                    }
                    catch (Exception e)
                    {
                        m_LastError = e.Message;
                    }
                }
            }
            // Write failures caught above also end as 1, with the exception message as LastError.
            m_StateCode = m_LastError == null ? 0 : 1;
        }
    }
}
