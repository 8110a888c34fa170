/*
 * Downloads one group of asset bundles through WWWLoader and reports back. StartDowload first
 * moves the file that failed last time to the end of the list, then queues every entry. Each
 * completion goes to OnDownloadFinish, which counts successes, reports progress and speed, and
 * records the file's local version. When all files are done, it saves the group's latest svn
 * version and calls the completion callback with a null error. A failure records the failing path
 * in a static field shared by all entries, cancels the remaining downloads and calls the
 * completion callback with the error text.
 */
using System;
using System.Collections.Generic;
using UnityCommon;

namespace UpdateSystem
{
    public class DownloadEntry
    {
        public int m_groupid;
        public Action<float, string, float> m_progressCallBack;
        public Action<string, int, int> m_LoadAllfileOk;
        public List<AssetBundleInfo> m_tempDownloadList;
        public uint m_hasloadOkNum;
        public int m_groupLatestSvnVersion;
        /// <summary>
        /// Static, so a failure in one entry affects the order of whichever entry starts
        /// downloading next.
        /// </summary>
        static string s_LastDownloadError;
        public bool IsDownloading { get; set; }
        DateTime LastTime = DateTime.Now;

        /// <summary>
        /// Consumes the stored failed path once and moves the matching entry to the end of the
        /// list. For example, [a, b, c] with b failed last time becomes [a, c, b]. With no match,
        /// the list is unchanged and the path is still cleared.
        /// </summary>
        public void HandleLastDowloadError()
        {
            if (s_LastDownloadError == null)
                return;

            var key = s_LastDownloadError;
            s_LastDownloadError = null;
            for (int i = 0; i < m_tempDownloadList.Count; i++)
            {
                var info = m_tempDownloadList[i];
                if (info.filePath == key)
                {
                    m_tempDownloadList.RemoveAt(i);
                    m_tempDownloadList.Add(info);
                    break;
                }
            }
        }

        public void StartDowload(int maxDownloadCount, bool IsCheckCRC)
        {
            UpdateDefines.StartWWWLogGroup(m_groupid);

            IsDownloading = true;
            var www = WWWLoader.Instance;
            www.m_downloadingMax = maxDownloadCount;

            HandleLastDowloadError();
            var list = m_tempDownloadList;
            var count = list.Count;
            for (int i = 0; i < count; i++)
            {
                var info = list[i];
                www.StartDownload(
                    info,
                    (sbyte)eMsgType.Download,
                    IsCheckCRC,
                    OnDownloadFinish,
                    i.ToString());
            }
        }

        public void OnDownloadFinish(object www, string error, object extra)
        {
            // Callbacks that arrive after Cleanup or Cancel find the list null and are ignored.
            if (m_tempDownloadList == null)
            {
                return;
            }
            var info = extra as AssetBundleInfo;
            if (!string.IsNullOrEmpty(error))
            {
                string err = string.Format("{0};{1}", info.filePath, error);
                if (UpdateDefines.UpdateLog)
                {
                    UpdateDefines.WriteUpdateLog(string.Format("group={0} groupLatestSvnVersion={1} error={2}", m_groupid, m_groupLatestSvnVersion, err));
                }
                s_LastDownloadError = info.filePath;
                // The callback is captured first because Cancel clears m_LoadAllfileOk before the
                // callback is invoked.
                var fullfill = m_LoadAllfileOk;
                Cancel();
                fullfill(err, m_groupid, m_groupLatestSvnVersion);
                return;
            }

            m_hasloadOkNum++;

            // Adding 1 keeps the divisor above zero when two completions land in the same
            // millisecond.
            int ms = (int)(DateTime.Now - LastTime).TotalMilliseconds + 1;
            LastTime = DateTime.Now;

            // For example, 3 finished files out of 12 gives 0.25.
            float fProgress = (float)m_hasloadOkNum / m_tempDownloadList.Count;
            if (UpdateDefines.UpdateLog)
            {
                UpdateDefines.WriteUpdateLog(string.Format("OnDownloadProgress group={0} progress={1} file={2}", m_groupid, fProgress, info.filePath));
            }

            if (m_progressCallBack != null)
            {
                // Speed is in bytes per second: a 500000-byte file finishing 250 ms after the
                // previous completion gives 2000000.
                float fSpeed = info.fileSize * 1000f / ms;
                if (UpdateDefines.useBestHTTP)
                {
                    m_progressCallBack(fProgress, info.filePath, fSpeed);
                }
                else
                {
                    m_progressCallBack(fProgress, info.filePath, fSpeed);
                }
            }

            var tlc = SharedSingletonBehaviour<UpdateManager>.Instance;

            tlc.UpdateLocalFileVersion(info.filePath);

            if (m_hasloadOkNum >= m_tempDownloadList.Count)
            {
                // The version key uses the g{0} format, so group 4 is saved under "g4".
                AppDataModel.SetVersionJsonByKey(string.Format(UpdateDefines.VERSION_CONFIG_GROUP_FMT, m_groupid), m_groupLatestSvnVersion);
                // Captured before Cleanup, which nulls the callback field.
                var fullfill = m_LoadAllfileOk;
                Cleanup();
                fullfill(null, m_groupid, m_groupLatestSvnVersion);
            }

            // Forces a collection every GCInteval successes, for example after the 10th and 20th
            // when it is 10. A value of 0 or less turns this off.
            if (UpdateManager.GCInteval > 0 && (m_hasloadOkNum % UpdateManager.GCInteval) == 0)
            {
                GC.Collect();
            }
        }

        void Cleanup()
        {
            m_progressCallBack = null;
            m_LoadAllfileOk = null;
            m_tempDownloadList = null;
        }

        public void Cancel()
        {
            if (m_tempDownloadList != null)
            {
                for (int i = 0; i < m_tempDownloadList.Count; i++)
                {
                    var info = m_tempDownloadList[i];
                    WWWLoader.Instance.Cancel(info, OnDownloadFinish);
                }
            }
            Cleanup();
        }
    }
}
