/*
 * Decides which asset bundle files must be fetched from the CDN and fetches them group by group.
 * It compares three tables: the server list (a downloaded copy or the one shipped in
 * StreamingAssets), the shipped files, and the local list of already downloaded files with their
 * version and group, which is saved in the writable folder. Groups are queued with
 * SetDownloadGroup and run one at a time after StartDownloadGroup, each through a DownloadEntry
 * whose completion starts the next. Until Initialize runs, all tables are empty and no file counts
 * as needing a download.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AssetBundleBuilder;
using Common;
using ConfigData;
using Newtonsoft.Json;
using UnityCommon;
using UnityEngine;

namespace UpdateSystem
{
    /// <summary>
    /// CDN 更新：服务器文件列表、本地文件列表，按组下载，分包查询。
    /// </summary>
    public class UpdateManager : SharedSingletonBehaviour<UpdateManager>
    {
        public static int GCInteval = 0;
        /// <summary>
        /// Passed to each DownloadEntry as its CRC-check flag.
        /// </summary>
        public static bool IsCheckCRC = true;

        class QueuedGroup
        {
            public int groupid;
            public bool checkFileExists;
            public Action<float, string, float> progress;
            public Action<string, int, int> result;
        }

        AssetBundleInfoList m_ServerList = new AssetBundleInfoList();
        Dictionary<string, AssetBundleInfo> m_ServerFiles = new Dictionary<string, AssetBundleInfo>();
        Dictionary<string, AssetBundleInfo> m_AppFiles = new Dictionary<string, AssetBundleInfo>();
        Dictionary<string, FileAssetInfo> m_LocalFiles = new Dictionary<string, FileAssetInfo>();
        string m_CDNBaseURL;

        /// <summary>
        /// StartNextGroup starts a group only while this is null.
        /// </summary>
        DownloadEntry m_Current;
        Queue<QueuedGroup> m_Queue = new Queue<QueuedGroup>();
        /// <summary>
        /// The parallel download count used for every queued group; zero or less keeps the queue
        /// from starting.
        /// </summary>
        int m_QueueMaxDownload;

        Dictionary<int, int[]> m_PackInfo = new Dictionary<int, int[]>();
        int[] m_GroupList = new int[0];

        public bool IsBusy
        {
            get { return m_Current != null; }
        }

        static string LocalListPath
        {
            get { return GamePath.WritableAssetBundlePath + UpdateDefines.local_filename; }
        }

        public IEnumerator Initialize()
        {
            AssetBundleInfoList appList = ReadServerList(GamePath.StreamingAssetsAssetBundlePath + UpdateDefines.server_filename);
            m_AppFiles = ToDictionary(appList);
            AssetBundleInfoList downloaded = ReadServerList(GamePath.WritableAssetBundlePath + UpdateDefines.server_filename);
            // The downloaded copy replaces the shipped list only when it is not older and not
            // empty. With a shipped svn_version of 100, a downloaded list at 120 with 50 entries
            // is chosen, while a downloaded list at 90 loses to the shipped one. A missing file
            // reads as an empty list.
            SetServerList(downloaded.svn_version >= appList.svn_version && downloaded.list.Count > 0 ? downloaded : appList);
            LoadLocalList();
            yield return null;
        }

        /// <summary>
        /// A missing file or a JSON null gives an empty list; malformed JSON throws from
        /// JsonConvert.
        /// </summary>
        static AssetBundleInfoList ReadServerList(string path)
        {
            AssetBundleInfoList list = null;
            if (File.Exists(path))
            {
                list = JsonConvert.DeserializeObject<AssetBundleInfoList>(File.ReadAllText(path));
            }
            return list ?? new AssetBundleInfoList();
        }

        /// <summary>
        /// A filePath listed twice keeps its last entry.
        /// </summary>
        static Dictionary<string, AssetBundleInfo> ToDictionary(AssetBundleInfoList list)
        {
            Dictionary<string, AssetBundleInfo> files = new Dictionary<string, AssetBundleInfo>();
            foreach (AssetBundleInfo info in list.list)
            {
                files[info.filePath] = info;
            }
            return files;
        }

        void SetServerList(AssetBundleInfoList list)
        {
            m_ServerList = list;
            m_ServerFiles = ToDictionary(list);
        }

        /// <summary>
        /// The format follows UpdateDefines.IsSaveAsJson, so reading relies on the file having been
        /// written with the same setting. The binary form is an int32 count, then for each entry a
        /// length-prefixed path and the FileAssetInfo record.
        /// </summary>
        void LoadLocalList()
        {
            m_LocalFiles = new Dictionary<string, FileAssetInfo>();
            if (!File.Exists(LocalListPath))
            {
                return;
            }
            if (UpdateDefines.IsSaveAsJson)
            {
                m_LocalFiles = JsonConvert.DeserializeObject<Dictionary<string, FileAssetInfo>>(File.ReadAllText(LocalListPath)) ?? m_LocalFiles;
                return;
            }
            using (BinaryReader br = new BinaryReader(File.OpenRead(LocalListPath)))
            {
                int count = br.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string path = br.ReadString();
                    m_LocalFiles[path] = FileAssetInfo.Read(br);
                }
            }
        }

        void SaveLocalList()
        {
            FileHelper.CheckFileSavePath(LocalListPath);
            if (UpdateDefines.IsSaveAsJson)
            {
                File.WriteAllText(LocalListPath, JsonConvert.SerializeObject(m_LocalFiles));
                return;
            }
            using (BinaryWriter bw = new BinaryWriter(File.Create(LocalListPath)))
            {
                bw.Write(m_LocalFiles.Count);
                foreach (var kv in m_LocalFiles)
                {
                    bw.Write(kv.Key);
                    FileAssetInfo.Write(kv.Value, bw);
                }
            }
        }

        /// <summary>
        /// location says where the current copy lives, with a local download taking precedence over
        /// a shipped file. The return is true only when the server has the file at a version above
        /// both. Example: local 3, shipped 5, server 5 gives StreamingAssets and false; server 6
        /// gives true with location WritablePath. A file absent from the server list returns false
        /// with info null.
        /// </summary>
        public bool CheckDownload(string assetbundlename, out eFileLocation location, out AssetBundleInfo info)
        {
            location = eFileLocation.None;
            FileAssetInfo local;
            bool inLocal = m_LocalFiles.TryGetValue(assetbundlename, out local);
            AssetBundleInfo app;
            bool inApp = m_AppFiles.TryGetValue(assetbundlename, out app);
            if (inLocal)
            {
                location = eFileLocation.WritablePath;
            }
            else if (inApp)
            {
                location = eFileLocation.StreamingAssets;
            }

            if (!m_ServerFiles.TryGetValue(assetbundlename, out info))
            {
                return false;
            }
            if (inLocal && local.version >= info.version)
            {
                location = eFileLocation.WritablePath;
                return false;
            }
            if (inApp && app.version >= info.version)
            {
                location = eFileLocation.StreamingAssets;
                return false;
            }
            return true;
        }

        /// <summary>
        /// With checkFileExists, a file that the local list calls up to date but whose write path
        /// no longer exists on disk also counts as needed.
        /// </summary>
        bool NeedDownload(AssetBundleInfo info, bool checkFileExists)
        {
            eFileLocation location;
            AssetBundleInfo serverInfo;
            if (CheckDownload(info.filePath, out location, out serverInfo))
            {
                return true;
            }
            return checkFileExists && location == eFileLocation.WritablePath && !File.Exists(info.GetWritePath());
        }

        /// <summary>
        /// Scans the whole server list on every call.
        /// </summary>
        List<AssetBundleInfo> GetGroupFiles(int groupid)
        {
            return m_ServerList.list.FindAll(info => info.group == groupid);
        }

        List<AssetBundleInfo> GetGroupDownloadFiles(int groupid, bool checkFileExists)
        {
            return GetGroupFiles(groupid).FindAll(info => NeedDownload(info, checkFileExists));
        }

        static long SumSize(List<AssetBundleInfo> files)
        {
            long size = 0;
            foreach (AssetBundleInfo info in files)
            {
                size += info.fileSize;
            }
            return size;
        }

        /// <summary>
        /// A CDN base set through SetCDNBaseURL takes priority over the list's prefix_res; the file
        /// path is appended directly.
        /// </summary>
        public string MakeDownloadURL(AssetBundleInfo info)
        {
            return (string.IsNullOrEmpty(m_CDNBaseURL) ? m_ServerList.prefix_res : m_CDNBaseURL) + info.filePath;
        }

        public void SetCDNBaseURL(string url)
        {
            m_CDNBaseURL = url;
        }

        /// <summary>
        /// Records a fetched file with the server's version and group and saves the whole list on
        /// each call; files not in the server list are ignored.
        /// </summary>
        public void UpdateLocalFileVersion(string filePath)
        {
            AssetBundleInfo info;
            if (m_ServerFiles.TryGetValue(filePath, out info))
            {
                m_LocalFiles[filePath] = new FileAssetInfo { version = info.version, group = info.group };
                SaveLocalList();
            }
        }

        /// <summary>
        /// True only when the list has a base entry whose svn is above the app's and that file is
        /// not already current locally or in the shipped files.
        /// </summary>
        public bool CheckVersionDownloadBaseLua(int appSvnVersion)
        {
            AssetBundleInfo baseAb = m_ServerList.baseAb;
            return baseAb != null && baseAb.svn > appSvnVersion && NeedDownload(baseAb, false);
        }

        /// <summary>
        /// svn is the highest svn over every file in the group, downloaded or not, and it is passed
        /// to result. With nothing to fetch, result runs at once with a null error, the queue moves
        /// on, and 0 is returned. Otherwise the return is the byte total of the files to fetch.
        /// </summary>
        public float DownloadGroup(int groupid, bool checkFileExists, int maxDownloadCount, Action<float, string, float> progress, Action<string, int, int> result)
        {
            List<AssetBundleInfo> files = GetGroupDownloadFiles(groupid, checkFileExists);
            int svn = 0;
            foreach (AssetBundleInfo info in GetGroupFiles(groupid))
            {
                svn = Math.Max(svn, info.svn);
            }
            if (files.Count == 0)
            {
                result(null, groupid, svn);
                StartNextGroup();
                return 0;
            }
            DownloadEntry entry = new DownloadEntry();
            entry.m_groupid = groupid;
            entry.m_groupLatestSvnVersion = svn;
            // Each file's progress also records a WWWLogger entry for that file's server info
            // before being forwarded to progress.
            entry.m_progressCallBack = (value, filePath, speed) =>
            {
                // 记入下载统计（UpdateDefines.StartWWWLogGroup 开启时）
                WWWLoader.Instance.GetComponent<WWWLogger>().FinishWWWLog((WWW)null, m_ServerFiles[filePath]);
                if (progress != null)
                {
                    progress(value, filePath, speed);
                }
            };
            entry.m_tempDownloadList = files;
            // Clears m_Current only if it still holds this entry, so a late finish after Stop does
            // not clear a newer group. It then reports the result and starts the next queued
            // group.
            entry.m_LoadAllfileOk = (error, group, version) =>
            {
                if (m_Current == entry)
                {
                    m_Current = null;
                }
                result(error, group, version);
                StartNextGroup();
            };
            m_Current = entry;
            entry.StartDowload(maxDownloadCount, IsCheckCRC);
            return SumSize(files);
        }

        /// <summary>
        /// Only queues the group; nothing starts until StartDownloadGroup is called. The returned
        /// byte total is computed now and may differ when the group actually runs.
        /// </summary>
        public float SetDownloadGroup(int groupid, bool checkFileExists, Action<float, string, float> progress, Action<string, int, int> result)
        {
            m_Queue.Enqueue(new QueuedGroup { groupid = groupid, checkFileExists = checkFileExists, progress = progress, result = result });
            return SumSize(GetGroupDownloadFiles(groupid, checkFileExists));
        }

        /// <summary>
        /// Same as SetDownloadGroup, but returns the number of files to fetch instead of bytes.
        /// </summary>
        public float SetDownloadGroupForFileCount(int groupid, bool checkFileExists, Action<float, string, float> progress, Action<string, int, int> result)
        {
            SetDownloadGroup(groupid, checkFileExists, progress, result);
            return GetGroupDownloadFiles(groupid, checkFileExists).Count;
        }

        /// <summary>
        /// Returns false on an empty queue. maxDownload is stored for every later group; if a group
        /// is already running, the next one starts when it finishes.
        /// </summary>
        public bool StartDownloadGroup(int maxDownload)
        {
            if (m_Queue.Count == 0)
            {
                return false;
            }
            m_QueueMaxDownload = maxDownload;
            if (m_Current == null)
            {
                StartNextGroup();
            }
            return true;
        }

        void StartNextGroup()
        {
            if (m_Current != null || m_Queue.Count == 0 || m_QueueMaxDownload <= 0)
            {
                return;
            }
            QueuedGroup next = m_Queue.Dequeue();
            DownloadGroup(next.groupid, next.checkFileExists, m_QueueMaxDownload, next.progress, next.result);
        }

        /// <summary>
        /// Zeroing m_QueueMaxDownload keeps StartNextGroup from starting anything until
        /// StartDownloadGroup is called again.
        /// </summary>
        public void Stop()
        {
            m_Queue.Clear();
            m_QueueMaxDownload = 0;
            if (m_Current != null)
            {
                m_Current.Cancel();
                m_Current = null;
            }
        }

        /// <summary>
        /// args are escaped key and value pairs; a trailing key without a value is skipped. The
        /// first pair is preceded by '?' unless serverUrl already contains one: base/list with a,
        /// 1, b, x y gives base/list?a=1&amp;b=x%20y.
        /// </summary>
        public void DownloadCDNData(string serverUrl, string[] args, Action<string, string> callback)
        {
            StringBuilder url = new StringBuilder(serverUrl);
            for (int i = 0; args != null && i + 1 < args.Length; i += 2)
            {
                url.Append(i == 0 && serverUrl.IndexOf('?') < 0 ? '?' : '&');
                url.Append(Uri.EscapeDataString(args[i])).Append('=').Append(Uri.EscapeDataString(args[i + 1]));
            }
            SharedSingletonBehaviour<WWWRequest>.Instance.HttpGetRequest(url.ToString(), (text, error) => callback(text, error));
        }

        /// <summary>
        /// On success, the raw text is saved in the writable folder, where Initialize looks for it
        /// on the next start, and becomes the server list; the callback gets null and the list's
        /// svn_version. A request error, bad JSON or a JSON null passes the error, or empty file
        /// list, with 0.
        /// </summary>
        public void DownloadFileListManifest(string resUrl, Action<string, int> callback)
        {
            SharedSingletonBehaviour<WWWRequest>.Instance.HttpGetRequest(resUrl + UpdateDefines.server_filename, (text, error) =>
            {
                AssetBundleInfoList list = null;
                if (string.IsNullOrEmpty(error))
                {
                    try
                    {
                        list = JsonConvert.DeserializeObject<AssetBundleInfoList>(text);
                    }
                    catch (JsonException e)
                    {
                        error = e.Message;
                    }
                }
                if (list == null)
                {
                    callback(error ?? "empty file list", 0);
                    return;
                }
                string savePath = GamePath.WritableAssetBundlePath + UpdateDefines.server_filename;
                FileHelper.CheckFileSavePath(savePath);
                File.WriteAllText(savePath, text);
                SetServerList(list);
                callback(null, list.svn_version);
            });
        }

        public void DeleteGroup(int groupid, int deleteFilePreframe, Action callback)
        {
            StartCoroutine(DoDelete(groupid, deleteFilePreframe, callback));
        }

        public void DeleteAll(int deleteFilePreframe, Action callback)
        {
            StartCoroutine(DoDelete(null, deleteFilePreframe, callback));
        }

        /// <summary>
        /// A null groupid means every downloaded file. Paths are collected first because
        /// m_LocalFiles changes during deletion. deleteFilePreframe spreads deletions over frames:
        /// a value of 10 with 25 files yields after the 10th and 20th deletions, and zero or less
        /// deletes everything in one frame. Each touched group, plus the requested one even when it
        /// has no files, has its version key set to 0; then the list is saved and callback runs.
        /// </summary>
        IEnumerator DoDelete(int? groupid, int deleteFilePreframe, Action callback)
        {
            List<string> files = new List<string>();
            HashSet<int> groups = new HashSet<int>();
            foreach (var kv in m_LocalFiles)
            {
                if (groupid == null || kv.Value.group == groupid.Value)
                {
                    files.Add(kv.Key);
                    groups.Add(kv.Value.group);
                }
            }
            if (groupid != null)
            {
                groups.Add(groupid.Value);
            }
            int deleted = 0;
            foreach (string file in files)
            {
                string path = GamePath.WritableAssetBundlePath + file;
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                m_LocalFiles.Remove(file);
                if (deleteFilePreframe > 0 && ++deleted % deleteFilePreframe == 0)
                {
                    yield return null;
                }
            }
            foreach (int group in groups)
            {
                AppDataModel.SetVersionJsonByKey(string.Format(UpdateDefines.VERSION_CONFIG_GROUP_FMT, group), 0);
            }
            SaveLocalList();
            callback();
        }

        /// <summary>
        /// A nonzero flag deletes every downloaded file first; in both cases the open count is
        /// reset to 0 before callback runs.
        /// </summary>
        public void ReInstall(int flag, Action callback)
        {
            Action reset = () =>
            {
                AppDataModel.SetOpenAppCount(0);
                callback();
            };
            if (flag != 0)
            {
                DeleteAll(0, reset);
            }
            else
            {
                reset();
            }
        }

        long LeftInGroup(int groupid)
        {
            return SumSize(GetGroupDownloadFiles(groupid, false));
        }

        /// <summary>
        /// The sign shows the state: bytes left as a positive number when this group is the one
        /// downloading, negative when it is not, and 0 when nothing is left. Example: 500 bytes
        /// left while idle gives -500.
        /// </summary>
        public float CheckDownloadInGroup(int groupid)
        {
            long left = LeftInGroup(groupid);
            if (left == 0)
            {
                return 0;
            }
            return m_Current != null && m_Current.m_groupid == groupid ? left : -left;
        }

        public float GetGroupSize(int groupid)
        {
            return SumSize(GetGroupFiles(groupid));
        }

        public void InitPackInfo()
        {
            // Maps a pack id to its group ids; when Read returns null the map is empty.
            m_PackInfo = RawDataConfig.Read<Dictionary<int, int[]>>("PackInfo") ?? new Dictionary<int, int[]>();
        }

        public void InitGroupList(int[] groupList)
        {
            m_GroupList = groupList ?? new int[0];
        }

        /// <summary>
        /// An unknown pack id gives no groups, so its sizes and counts are 0.
        /// </summary>
        int[] PackGroups(int packId)
        {
            int[] groups;
            return m_PackInfo.TryGetValue(packId, out groups) ? groups : new int[0];
        }

        public float GetPackSize(int packId)
        {
            float size = 0;
            foreach (int group in PackGroups(packId))
            {
                size += GetGroupSize(group);
            }
            return size;
        }

        public float CheckDownloadInPack(int packId)
        {
            long left = 0;
            foreach (int group in PackGroups(packId))
            {
                left += LeftInGroup(group);
            }
            return left;
        }

        /// <summary>
        /// Checks only the groups given to InitGroupList; with none given, it returns true.
        /// </summary>
        public bool CheckDownloadedAll()
        {
            foreach (int group in m_GroupList)
            {
                if (LeftInGroup(group) > 0)
                {
                    return false;
                }
            }
            return true;
        }

        public int[] GetNeedDownloadGroupInPack(int packId)
        {
            List<int> groups = new List<int>();
            foreach (int group in PackGroups(packId))
            {
                if (LeftInGroup(group) > 0)
                {
                    groups.Add(group);
                }
            }
            return groups.ToArray();
        }

        /// <summary>
        /// Returns the downloaded and total file counts over the pack's groups: 12 files with 3
        /// still needed gives 9 and 12.
        /// </summary>
        public int[] GetPackFileCount(int packId)
        {
            int total = 0, left = 0;
            foreach (int group in PackGroups(packId))
            {
                total += GetGroupFiles(group).Count;
                left += GetGroupDownloadFiles(group, false).Count;
            }
            return new int[] { total - left, total };
        }

        /// <summary>
        /// Sums the server sizes of the bundle and its recursive dependencies that need fetching,
        /// using AssetBundleCacheManager's dependency table.
        /// </summary>
        public float GetFileSize(string abName)
        {
            List<string> files = AssetBundleCacheManager.GetAllDependencies(abName);
            files.Add(abName);
            long size = 0;
            foreach (string file in files)
            {
                eFileLocation location;
                AssetBundleInfo info;
                if (CheckDownload(file, out location, out info))
                {
                    size += info.fileSize;
                }
            }
            return size;
        }
    }
}
