/*
 * Central static settings and helpers for the update system: logging switches, file names, the
 * group key format, timeouts and per-group download counters. It turns finished UnityWebRequest
 * and BestHTTP requests into an error string that is null on success. It also tracks WWW logging
 * per group, asking WWWLoader to start logging whenever a new group id is added and to stop once
 * the last tracked group is removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common;
using UnityEngine;
using UnityEngine.Networking;

namespace UpdateSystem
{
    public static class UpdateDefines
    {
        public static bool logWWWOnGUI { get; set; }

        public static bool logWWW { get; set; }
        public static bool IsSaveAsJson = false;

        public const int BASE_GROUP = 0;
        /// <summary>
        /// Formats a group id into its version key, for example group 4 becomes "g4".
        /// </summary>
        public const string VERSION_CONFIG_GROUP_FMT = "g{0}";

        public const string server_filename = "assetbundleServerInfo.bytes";

        public const string local_filename = "localFileListVersion.bytes";

        // 以下属性集中管理
        public const string baseBundleName = "base.ab";

        public static bool useBestHTTP = false; // 是否是用 BestHTTP，如果为false就用unity 自带的WWW工具
        public static bool UpdateLog = false;
        public static bool UpdateLogFile = false; // 日志输出到文件上面

        public static float logWWWInterval = 1f;

        const int responseCodeOK = 200;

        public static System.Action<int, int> groupDownloadProgress = null;
        public static Dictionary<int, long> totalGroupDownloaded = new Dictionary<int, long>();
        public static Dictionary<int, long> tempGroupDownloaded = new Dictionary<int, long>();

        public static int webRequestTimeout = 30; // 30s
        /// <summary>
        /// 20 * 60 evaluates to 1200.
        /// </summary>
        public static int downloadAssetbundleTimeout = 20 * 60;


        public static bool IsUnityWebRequestFinishOK(UnityWebRequest www, string url, out string error)
        {

            // A transport error is reported before the status code is looked at.
            if (www.isError)
            {
                error = string.Format("[request] url = {0}\n{1}", url, www.error);
                Debug.LogError(error);
                return false;
            }
            else if (www.responseCode != responseCodeOK)
            {
                // Any response body is logged on its own, then the error is replaced by the status
                // message. The caller gets, for example, "responseCode = 404" and not the body
                // text.
                if (www.downloadHandler != null)
                {
                    error = www.downloadHandler.text;
                    if (!string.IsNullOrEmpty(error))
                    {
                        Debug.LogErrorFormat("[responseCode] url = {0}\n{1}", url, error);
                    }
                }
                error = string.Format("[responseCode] url = {0}\nresponseCode = {1}", url, www.responseCode);
                Debug.LogError(error);
                return false;
            }
            error = null;
            return true;
        }

        public static void StartWWWLogGroup(int groupID)
        {
            if (!logWWW)
                return;

            // Groups are tracked only when a progress listener is set. Starting the same id twice
            // does not start logging again.
            if (groupDownloadProgress != null)
            {
                if (!totalGroupDownloaded.ContainsKey(groupID))
                {
                    totalGroupDownloaded.Add(groupID, 0);
                    WWWLoader.Instance.StartWWWLogGroup();
                }
            }
        }

        public static void StopWWWLogGroup(int groupID)
        {
            if (!logWWW)
                return;

            // Removing an id that is not tracked does nothing. Logging stops only when the tracked
            // set becomes empty.
            if (totalGroupDownloaded.Remove(groupID))
            {
                if (totalGroupDownloaded.Count == 0)
                {
                    WWWLoader.Instance.StopWWWLogGroup();
                }
            }
        }

        internal static void WriteUpdateLog(string msg)
        {
            Debug.Log(msg);
            if (UpdateLogFile)
            {
                // Each line is stamped with UTC time and appended to updatelog.txt under the
                // writable path, one file open per call.
                msg = string.Format("[{0}]{1}\n", DateTime.UtcNow, msg);
                File.AppendAllText(Path.Combine(GamePath.WritablePath, "updatelog.txt"), msg);
            }
        }

        static string OnReceiveHTTPResponse(Uri uri, BestHTTP.HTTPResponse response)
        {
            // Only status 200 counts as success; 204 or 206, for example, return an error string.
            if (response.StatusCode == responseCodeOK)
            {
                return null;
            }

            // 返回错误信息， Error Message
            string error = string.Format("[BestHTTP] {0} error response.StatusCode Code: {1}", uri, response.StatusCode);
            return error;
        }

        internal static string OnBestHTTPReceived(BestHTTP.HTTPRequest request)
        {
            string error = null;
            switch (request.State)
            {
                case BestHTTP.HTTPRequestStates.Finished:
                    error = OnReceiveHTTPResponse(request.Uri, request.Response);
                    break;
                case BestHTTP.HTTPRequestStates.Aborted:
                    error = string.Format("[BestHTTP] {0} error {1}", request.Uri, "Request Aborted!");
                    break;
                case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
                    error = string.Format("[BestHTTP] {0} error {1}", request.Uri, "Connection Timed Out!");
                    break;
                // A request timeout and a connection timeout produce the same message text.
                case BestHTTP.HTTPRequestStates.TimedOut:
                    // The request didn't finished in the given time.
                    error = string.Format("[BestHTTP] {0} error {1}", request.Uri, "Connection Timed Out!");
                    break;
                // Any other state uses the exception message when there is one, otherwise a
                // generic unknown error.
                default:
                    if (request.Exception == null)
                        error = string.Format("[BestHTTP] {0} error unknown", request.Uri);
                    else
                        error = string.Format("[BestHTTP] {0} error {1}", request.Uri, request.Exception.Message);
                    break;
            }
            return error;
        }


    }

}
