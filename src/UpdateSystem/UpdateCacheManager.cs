/*
 * Downloads bundles into the cache in the background, one at a time. FetchCache asks UpdateManager
 * which named bundles need downloading, queues those and enables the component. Update then waits
 * m_CacheDelay seconds, skips while UpdateManager is busy, starts one download and disables
 * itself. That download's callback enables it again for the next entry.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityCommon;

namespace UpdateSystem
{
    public class UpdateCacheManager : SharedSingletonBehaviour<UpdateCacheManager>
    {
        public static bool IsCheckCRC = true;

        /// <summary>
        /// The cache delay. 在经过 m_CacheDelay 时长的时间后，开始载入缓存。数值越大，卡死几率越小。
        /// 为0时，每帧载入。
        /// </summary>
        public float m_CacheDelay = 1f;
        public float m_CacheDelayPassed = 0f;
        Queue<AssetBundleInfo> m_Queue = new Queue<AssetBundleInfo>();
        List<string> m_InputList = new List<string>();

        public bool CheckDownload(string assetbundlename, out AssetBundleInfo dlc_info)
        {
            UpdateManager up = SharedSingletonBehaviour<UpdateManager>.Instance;
            eFileLocation dummy;
            // Only the bundle info is used; the file location result is discarded.
            return up.CheckDownload(assetbundlename, out dummy, out dlc_info);
        }

        public void FetchCache(string[] files)
        {
            bool needCoroutine = false;
            for (int i = 0; i < files.Length; i++)
            {
                AssetBundleInfo info = null;
                if (CheckDownload(files[i], out info))
                {
                    m_Queue.Enqueue(info);
                    m_InputList.Add(files[i]);
                    needCoroutine = true;
                }
            }
            if (needCoroutine)
            {
                enabled = true;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Starts disabled so Update does not run until FetchCache queues something.
            enabled = false;
        }

        void Update()
        {
            m_CacheDelayPassed += Time.deltaTime;
            // With a delay of 1 and 0.3-second frames, the timer reaches 1.2 on the fourth frame
            // and proceeds.
            if (m_CacheDelayPassed < m_CacheDelay)
                return;
            m_CacheDelayPassed = 0;

            UpdateManager up = SharedSingletonBehaviour<UpdateManager>.Instance;
            // While UpdateManager is busy the component stays enabled, and because the timer was
            // reset, the next try comes after another full delay.
            if (up.IsBusy)
                return;

            if (m_Queue.Count > 0)
            {
                var info = m_Queue.Dequeue();
                WWWLoader.Instance.StartDownload(info, (sbyte)eMsgType.Cache, IsCheckCRC, OnDownloadFinish, info.filePath);
            }
            // Disables even when the queue was empty, so once the last callback re-enables it, the
            // next pass finds nothing and stops.
            enabled = false;
        }

        private void OnDownloadFinish(object www, string error, object extra)
        {
            // Any result, including an error, moves on to the next queued bundle. A failed bundle
            // is not queued again.
            enabled = true;
        }
    }
}
