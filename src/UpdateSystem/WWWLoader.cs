/*
 * Queues asset bundle downloads and caps how many run at once. StartDownload merges requests for
 * the same file path into one entry with several callbacks; a new path is added to the waiting
 * list and to the path map. While work is pending, Update calls StartNextLoading every
 * m_downloadTimeCheckInterval seconds to move entries into the loading list, up to
 * m_downloadingMax. Each entry downloads with BestHTTP or UnityWebRequest, checks and writes the
 * file through a shared FileWriteThread, and updates the local version on success. It then calls
 * DoneLoading, which drops it from the lists and fires its callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityCommon;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using Common;
using UnityEngine.Networking;
using WebHelper;

namespace UpdateSystem
{
    //www管理器，管理当前的下载数量和队列，避免wwwcache导致系统卡死。
    public class WWWLoader : UnityCommon.SharedSingletonBehaviour<WWWLoader>
    {
        /// <summary>
        /// A single writer shared by every entry; each download waits on the request it returns.
        /// </summary>
        static FileWriteThread s_fileWriteThread = new FileWriteThread();

        /// <summary>
        /// Set when a new entry arrives or a priority changes. The waiting list is re-sorted only
        /// on the next start pass that sees the flag.
        /// </summary>
        bool m_waitSortFlag;

        public const float TIME_OUT = 10f;

        /// <summary>
        /// 2 * 1024 * 1024 = 2,097,152 bytes. Bundles larger than this download in StreamSize
        /// fragments of 262,144 bytes; smaller ones pass 0.
        /// </summary>
        public const long LargeFile = 2 * 1024 * 1024;//大于2M资源使用缓存
        public const int StreamSize = 256 * 1024;      //指定Streaming缓存区大小  256 * 1024


        //download参数
        public int m_downloadingCount;
        /// <summary>
        /// At most this many entries sit in the loading list at once.
        /// </summary>
        public int m_downloadingMax = 4;
        /// <summary>
        /// With 0.5, new downloads start at most about twice a second, however high the frame rate
        /// is.
        /// </summary>
        public float m_downloadTimeCheckInterval = 0.5f;
        float m_downloadTimePass;

        /// <summary>
        /// Created in Awake on the same GameObject; StartWWWLogGroup and StopWWWLogGroup toggle it.
        /// </summary>
        static WWWLogger m_wwwLogger;

        /// <summary>
        /// When true, each download start and end shows a toast and a warning log with the URL and
        /// any error.
        /// </summary>
        public static bool Log = false;

        /// <summary>
        /// One entry per file path. It holds the bundle info, the crc flag, a priority and every
        /// callback waiting on that file.
        /// </summary>
        public class WWWLoaderEntry : PriorityData
        {
            public AssetBundleInfo dlc_info;
            public List<WWWLoaderCallbackEntry> callbacks = new List<WWWLoaderCallbackEntry>();
            public bool checkcrc = true;
            public WWWLoaderEntry(AssetBundleInfo input_dlc_info, string input_custom_id, bool input_checkcrc, sbyte input_priority, System.Action<object, string, object> input_callback)
			{
                this.dlc_info = input_dlc_info;
                checkcrc = input_checkcrc;
                this.priority = input_priority;
                // The id comes from a static counter that is incremented first, so the first entry
                // gets 1 and later entries get larger ids.
                this.id = ++sLoadTick;
                this.callbacks.Add(new WWWLoaderCallbackEntry() { callback = input_callback, customID = input_custom_id });
            }

            public void AddCallback(System.Action<object, string, object> input_callback, string input_custom_id)
            {
                this.callbacks.Add(new WWWLoaderCallbackEntry() { callback = input_callback, customID = input_custom_id });
            }

            private static int sLoadTick = 0;

            /// <summary>
            /// Every callback gets the bundle info as its third argument. The list is then cleared,
            /// so a second call fires nothing.
            /// </summary>
            internal void OnFinish(object www, string error)
            {
                for (int i = 0; i < callbacks.Count; i++)
                {
                    callbacks[i].callback(www, error, dlc_info);
                }
                callbacks.Clear();
            }

            /// <summary>
            /// The download coroutine is hosted by the WWWLoader singleton, so it runs on that
            /// component.
            /// </summary>
            internal void StartLoad()
            {
                string fullURL = SharedSingletonBehaviour<UpdateManager>.Instance.MakeDownloadURL(dlc_info);
                SharedSingletonBehaviour<WWWLoader>.Instance.StartCoroutine(WaitForWWW(fullURL, dlc_info));
            }

            /// <summary>
            /// Returns null when the byte count matches the expected size. For example, fileSize
            /// 1000 with 998 bytes received gives "wrong filesize &lt;path&gt; 1000 != 998".
            /// </summary>
            string CheckFileSize(byte[] downloadedData)
            {
                string error = null;
                if (dlc_info.fileSize != downloadedData.Length)
                {
                    error = string.Format("wrong filesize {0} {1} != {2}", dlc_info.filePath, dlc_info.fileSize, downloadedData.Length);
                }
                return error;
            }

            /// <summary>
            /// Every branch ends in exactly one DoneLoading call, which removes the entry and fires
            /// its callbacks. The closing log lines therefore run after the callbacks.
            /// </summary>
            IEnumerator WaitForWWW(string url, AssetBundleInfo dlcInfo)
            {
                if (Log)
                {
                    CSGUI.CSGUIManager.Instance.ShowToast("start download " + url, 3f);
                    Debug.LogWarning("start download " + url);
                }
                string error = null;
                if (UpdateDefines.useBestHTTP)
                {
                    // In this branch the downloader writes straight to the final path under the
                    // writable bundle folder.
                    string savePath = GamePath.WritableAssetBundlePath + dlc_info.filePath;

                    BestHTTPDownloader downloader = new BestHTTPDownloader();
                    if (downloader.Init(url, savePath, null))
                    {
                        /**
                        cache和crc冲突
                            服务器更新的时候会上传新版本，同时写filename.ucv, 换了CDN的时候也会
                            1.有可能在更新的时候Assetbundle==最新，filename.ucv==老版本，使用cache从本地读取。同时Assetbundle保存成老的Assetbundle
                            2.有可能在更新的时候Assetbundle==老的或者下载没下完，filename.ucv==新版本，crc检测不通过。后续的下载也不会进行。
                        */
                        if (dlc_info.fileSize > LargeFile)
                        {
                            downloader.SetFileCRC(dlc_info.fileSize, null);
                            downloader.RequestDownload(StreamSize, false);
                        }
                        else
                        {
                            downloader.SetFileCRC(dlc_info.fileSize, null);
                            downloader.RequestDownload(0, false);
                        }
                        BestHTTP.HTTPRequest request = downloader.CurrentRequest;
                        yield return request;
                        // A non-zero StateCode counts as a failure, and the downloader's LastError
                        // becomes the error.
                        if (downloader.StateCode != 0)
                        {
                            error = downloader.LastError;
                        }
                        else
                        {

                            // The crc is checked through the write thread with null data, and only
                            // when checkcrc is set. Without it, a successful state leaves error
                            // null.
                            if (this.checkcrc)
                            {
                                var req = s_fileWriteThread.WriteFile(savePath, null, dlcInfo.crc);
                                yield return req;
                                error = req.error;
                            }

                            // The local version is updated only when no error came from the crc
                            // step.
                            if (string.IsNullOrEmpty(error))
                            {
                                SharedSingletonBehaviour<UpdateManager>.Instance.UpdateLocalFileVersion(dlc_info.filePath);
                            }
                        }
                        SharedSingletonBehaviour<WWWLoader>.Instance.DoneLoading(this, null, error);
                    }
                    else
                    {
                        // A failed Init is reported as a URI failure, and nothing is sent.
                        error = string.Format("Uri.TryCreate failed {0}", url);
                        SharedSingletonBehaviour<WWWLoader>.Instance.DoneLoading(this, null, error);
                    }
                }
                else
                {
                    using (var www = UnityWebRequest.Get(url))
                    {
                        www.timeout = UpdateDefines.downloadAssetbundleTimeout;
                        yield return www.Send();
                        // The helper returns false and fills error when the request failed.
                        if (UpdateDefines.IsUnityWebRequestFinishOK(www, url, out error))
                        {
                            byte[] downloadedData = www.downloadHandler.data;
                            // The size is checked before writing, so a short or oversized body is
                            // never written to disk.
                            error = CheckFileSize(downloadedData);
                            if (string.IsNullOrEmpty(error))
                            {
                                //请求网络结果写入到本地
                                string savePath = GamePath.WritableAssetBundlePath + dlc_info.filePath;
                                FileHelper.CheckFileSavePath(savePath);
                                // Passes crc 0 when checkcrc is off; otherwise the bundle's
                                // expected crc goes to the writer.
                                var req = s_fileWriteThread.WriteFile(savePath, downloadedData, this.checkcrc ? dlcInfo.crc : 0);
                                yield return req;
                                error = req.error;
                                if (string.IsNullOrEmpty(error))
                                {
                                    SharedSingletonBehaviour<UpdateManager>.Instance.UpdateLocalFileVersion(dlc_info.filePath);
                                    // Success reports a null error; the failure branches below
                                    // pass on the message they got.
                                    SharedSingletonBehaviour<WWWLoader>.Instance.DoneLoading(this, null, null);
                                }
                                else
                                {
                                    SharedSingletonBehaviour<WWWLoader>.Instance.DoneLoading(this, null, error);
                                }
                            }
                            else
                            {
                                SharedSingletonBehaviour<WWWLoader>.Instance.DoneLoading(this, null, error);
                            }
                        }
                        else
                        {
                            SharedSingletonBehaviour<WWWLoader>.Instance.DoneLoading(this, null, error);
                        }
                    }
                }

                if (Log)
                {
                    if (error == null)
                    {
                        CSGUI.CSGUIManager.Instance.ShowToast("end download " + url, 3f);
                        Debug.LogWarning("end download " + url);
                    }
                    else
                    {
                        CSGUI.CSGUIManager.Instance.ShowToast("end download " + url + " error " + error, 3f);
                        Debug.LogWarning("end download " + url + " error " + error);
                    }
                }
            }
        }

		/// <summary>
		/// A fire-and-forget overload whose callback does nothing.
		/// </summary>
		public void StartDownload(AssetBundleInfo local_info, sbyte priority, bool checkcrc, string param1 = null)
		{
			StartDownload(local_info, priority, checkcrc, OnDownloadFinish, param1);

		}

        static void OnDownloadFinish(object www, string arg0, object arg1)
        {

        }

        public struct WWWLoaderCallbackEntry
        {
            public string customID;
            public System.Action<object, string, object> callback;
        }

        /// <summary>
        /// When the path is already queued or loading, only a callback is added and the existing
        /// entry's checkcrc stays as it was. The component is enabled in every case so Update
        /// starts the work.
        /// </summary>
        public void StartDownload(AssetBundleInfo local_info, sbyte priority, bool checkcrc, System.Action<object, string, object> callbackHandler, string param1 = null)
        {
            WWWLoaderEntry entry = null;
            if (this.mTotalLoadingWWWAssets.TryGetValue(local_info.filePath, out entry))
            {
                entry.AddCallback(callbackHandler, param1);
                // A priority change on an existing entry marks the waiting list for re-sorting.
                if (entry.CheckPriorityChange(priority))
                {
                    m_waitSortFlag = true;
                }
            }
            else
            {
                entry = new WWWLoaderEntry(local_info, param1, checkcrc, priority, callbackHandler);
                this.mWaitingWWWAssets.Add(entry);
                mTotalLoadingWWWAssets.Add(local_info.filePath, entry);
                m_waitSortFlag = true;
            }
            this.enabled = true;
        }
        /// <summary>
        /// A coroutine can yield this object. MoveNext keeps returning true until OnDownload sets
        /// isDone, and error can then be read.
        /// </summary>
        public class WWWLoaderAssetbundleRequest : IEnumerator
        {
            bool isDone = false;
            public object Current { get { return null; } }
            public bool MoveNext()
            {
                return !isDone;
            }
            public void Reset() { }

            /// <summary>
            /// An empty error string is stored as null, so success always leaves error null.
            /// </summary>
            public void OnDownload(object www, string download_error, object extra)
            {
                if (!string.IsNullOrEmpty(download_error))
                {
                    error = download_error;
                }
                else
                {
                    error = null;
                }
                isDone = true;
            }

            public string error { get; private set; }
        }
        /// <summary>
        /// The request is registered through the shared queue, so a duplicate path also completes
        /// this request when the shared download ends.
        /// </summary>
        public WWWLoaderAssetbundleRequest StartDownloadAssetbundle(AssetBundleInfo local_info, sbyte priority, bool checkcrc)
        {
            WWWLoaderAssetbundleRequest req = new WWWLoaderAssetbundleRequest();
            StartDownload(local_info, priority, checkcrc, req.OnDownload);
            return req;
        }

        /// <summary>
        /// Maps each file path to its entry while it waits or loads. An entry leaves only through
        /// DoneLoading or Cancel.
        /// </summary>
        [System.NonSerialized]
        public Dictionary<string, WWWLoaderEntry> mTotalLoadingWWWAssets = new Dictionary<string, WWWLoaderEntry>();
        [System.NonSerialized]
        public List<WWWLoaderEntry> mWaitingWWWAssets = new List<WWWLoaderEntry>();
        [System.NonSerialized]
        public List<WWWLoaderEntry> mLoadingWWWAssets = new List<WWWLoaderEntry>();

        /// <summary>
        /// Fills free loading slots from the front of the waiting list. Example: max 4, 1 loading
        /// and 5 waiting runs i = 1..3, which starts 3 and leaves 2 waiting. With only 2 waiting,
        /// both start and the loop breaks.
        /// </summary>
        void StartNextLoading()
        {
            int waitingCount = mWaitingWWWAssets.Count;
            if (waitingCount == 0)
            {
                return;
            }
            if (mLoadingWWWAssets.Count < m_downloadingMax)
            {
                if (m_waitSortFlag)
                {
                    m_waitSortFlag = false;
                    // Sorts only when flagged, so an unchanged list is not sorted again on each
                    // pass.
                    mWaitingWWWAssets.Sort(PriorityData.Compare);
                }
                int start = mLoadingWWWAssets.Count;
                int end = m_downloadingMax;
                for (int i = start; i < end; i++)
                {
                    WWWLoaderEntry ed = mWaitingWWWAssets[0];
                    mWaitingWWWAssets.RemoveAt(0);
                    mLoadingWWWAssets.Add(ed);
                    ed.StartLoad();

                    if (mWaitingWWWAssets.Count == 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The entry leaves both collections before its callbacks run. A callback that requests the
        /// same path again therefore creates a fresh entry.
        /// </summary>
        public void DoneLoading(WWWLoaderEntry entry, WWW www, string error)
        {
            mLoadingWWWAssets.Remove(entry);
            mTotalLoadingWWWAssets.Remove(entry.dlc_info.filePath);
            entry.OnFinish(www, error);
        }

        /// <summary>
        /// Removes every callback equal to the given delegate. The entry itself is dropped only
        /// when no callbacks remain and it is still waiting. An entry already loading stays in the
        /// map and finishes with no callbacks.
        /// </summary>
        public void Cancel(AssetBundleInfo info, Action<object, string, object> callback)
        {
            WWWLoaderEntry entry;
            if (mTotalLoadingWWWAssets.TryGetValue(info.filePath, out entry))
            {
                entry.callbacks.RemoveAll((item) =>
                {
                    return item.callback == callback;
                });
                if (entry.callbacks.Count == 0)
                {
                    for (int i = 0; i < mWaitingWWWAssets.Count; i++)
                    {
                        if (mWaitingWWWAssets[i].dlc_info.filePath == info.filePath)
                        {
                            mWaitingWWWAssets.RemoveAt(i);
                            mTotalLoadingWWWAssets.Remove(info.filePath);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// www具体下载信息
        /// </summary>
        public void StartWWWLogGroup()
        {
            // Turns on the logger component created in Awake.
            m_wwwLogger.enabled = true;
        }

        public void StopWWWLogGroup()
        {
            m_wwwLogger.enabled = false;
            // Disabling also clears the logger's tracked requests.
            m_wwwLogger.Clear();
        }

        /// <summary>
        /// Builds a solid-colour texture of the given size. It uses RGBAFloat where the platform
        /// supports it, or RGBA32 otherwise, and is marked DontSave.
        /// </summary>
        Texture2D MakeTex(int width, int height, Color col)
        {
            Color[] pix = new Color[width * height];
            for (int i = 0; i < pix.Length; ++i)
            {
                pix[i] = col;
            }
            TextureFormat format = SystemInfo.SupportsTextureFormat(TextureFormat.RGBAFloat) ? TextureFormat.RGBAFloat : TextureFormat.RGBA32;
            Texture2D result = new Texture2D(width, height, format, false);
            result.hideFlags = HideFlags.DontSave;
            result.SetPixels(pix);
            result.Apply();
            return result;
        }

        GUIStyle m_blackBack;

        protected override void Awake()
        {
            base.Awake();

            m_blackBack = new GUIStyle();
            m_blackBack.normal.textColor = Color.white;
            // The background is a 4x4 texture filled with black.
            m_blackBack.normal.background = MakeTex(4, 4, Color.black);
            m_wwwLogger = this.gameObject.AddComponent<WWWLogger>();
        }

        float timePassed = 0;
        void Update()
        {
            // Disables itself when nothing is waiting or loading. StartDownload enables it again.
            if (mTotalLoadingWWWAssets.Count == 0)
            {
                enabled = false;
                return;
            }

            // The timer is reset to 0 rather than reduced, so leftover time past the interval is
            // dropped.
            m_downloadTimePass += UnityEngine.Time.deltaTime;
            if (m_downloadTimePass < m_downloadTimeCheckInterval)
            {
                return;
            }
            m_downloadTimePass = 0;
            StartNextLoading();
        }

        string m_logText;


        /// <summary>
        /// Lists only active downloads, each tab-indented under a "www" header line.
        /// </summary>
        public string GetVisibleLog()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("www");
            for (int i = 0; i < mLoadingWWWAssets.Count; i++)
            {
                sb.Append("\t");
                sb.AppendLine(mLoadingWWWAssets[i].dlc_info.filePath);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns a fresh array of the paths now downloading, in loading-list order.
        /// </summary>
        public string[] GetDownloading()
        {
            List<string> files = new List<string>();
            for (int i = 0; i < mLoadingWWWAssets.Count; i++)
            {
                files.Add(mLoadingWWWAssets[i].dlc_info.filePath);
            }
            return files.ToArray();
        }

        /// <summary>
        /// Returns the waiting paths in their current order, which may not yet be sorted.
        /// </summary>
        public string[] GetWaiting()
        {
            List<string> files = new List<string>();
            for (int i = 0; i < mWaitingWWWAssets.Count; i++)
            {
                files.Add(mWaitingWWWAssets[i].dlc_info.filePath);
            }
            return files.ToArray();
        }
    }
}
