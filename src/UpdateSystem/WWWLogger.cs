/*
 * Adds up the bytes downloaded for each group already present as a key in
 * UpdateDefines.totalGroupDownloaded. The Start calls record a BestHTTP request or a WWW object
 * for a tracked group. The Finish calls remove the first matching record by reference and add the
 * bundle's full size to its group, whether or not a Start was recorded. Update reports every
 * group's total through groupDownloadProgress once per logWWWInterval seconds. The component
 * disables itself at Start when logWWW is off.
 */
using System.Collections.Generic;
using UnityCommon;
using UnityEngine;
using UnityEngine.UI;
using Common;
namespace UpdateSystem
{
    public class WWWLogger : MonoBehaviour
    {
        public struct BestHttpLogStruct
        {
            public BestHTTP.HTTPRequest downloader;
            public AssetBundleInfo dlcInfo;
        }
        public struct WWWLogStruct
        {
            public UnityEngine.WWW downloader;
            public AssetBundleInfo dlcInfo;
        }

        List<BestHttpLogStruct> m_bestHTTPLogList = new List<BestHttpLogStruct>();
        List<WWWLogStruct> m_wwwLogList = new List<WWWLogStruct>();

        void Start()
        {
            if (!UpdateDefines.logWWW)
            {
                this.enabled = false;
            }
        }

        public void StartWWWLog(BestHTTP.HTTPRequest input, AssetBundleInfo dlc)
        {
            // Groups not already present as keys are ignored, so totals exist only for groups
            // registered beforehand.
            if (UpdateDefines.totalGroupDownloaded.ContainsKey(dlc.group) == true)
            {
                m_bestHTTPLogList.Add(new BestHttpLogStruct() { downloader = input, dlcInfo = dlc });
            }
        }

        public void FinishWWWLog(BestHTTP.HTTPRequest input, AssetBundleInfo dlc)
        {
            for (int i = 0; i < m_bestHTTPLogList.Count; i++)
            {
                if (m_bestHTTPLogList[i].downloader == input)
                {
                    m_bestHTTPLogList.RemoveAt(i);
                    break;
                }
            }
            if (UpdateDefines.totalGroupDownloaded.ContainsKey(dlc.group) == true)
            {
                // The whole fileSize is added at once when a file finishes, so a group's total
                // grows per completed file.
                UpdateDefines.totalGroupDownloaded[dlc.group] += dlc.fileSize;
            }
        }

        public void StartWWWLog(UnityEngine.WWW input, AssetBundleInfo dlc)
        {
            if (UpdateDefines.totalGroupDownloaded.ContainsKey(dlc.group) == true)
            {
                m_wwwLogList.Add(new WWWLogStruct() { downloader = input, dlcInfo = dlc });
            }
        }

        public void FinishWWWLog(UnityEngine.WWW input, AssetBundleInfo dlc)
        {
            for (int i = 0; i < m_wwwLogList.Count; i++)
            {
                if (m_wwwLogList[i].downloader == input)
                {
                    m_wwwLogList.RemoveAt(i);
                    break;
                }
            }
            if (UpdateDefines.totalGroupDownloaded.ContainsKey(dlc.group) == true)
            {
                UpdateDefines.totalGroupDownloaded[dlc.group] += dlc.fileSize;
            }
        }
        float timePassed = 0;

        void Update()
        {
            timePassed += Time.deltaTime;
            // Returns without resetting the timer while no progress callback is set. Once one is
            // assigned, the next frame reports at once if the interval has passed.
            if (timePassed < UpdateDefines.logWWWInterval || UpdateDefines.groupDownloadProgress == null)
                return;
            timePassed = 0;
            // Loops over a copy, so the callback can change totalGroupDownloaded without breaking
            // the enumeration.
            foreach (var kv in new List<KeyValuePair<int, long>>(UpdateDefines.totalGroupDownloaded))
            {
                UpdateDefines.groupDownloadProgress(kv.Key, (int)kv.Value);
            }
        }

		/// <summary>
		/// Clears only the list for the backend that UpdateDefines.useBestHTTP selects at the time
		/// of the call.
		/// </summary>
		public void Clear()
		{
            if (UpdateDefines.useBestHTTP)
            {
                m_bestHTTPLogList.Clear();
            }
            else
            {
                m_wwwLogList.Clear();
            }
		}
    }
}
