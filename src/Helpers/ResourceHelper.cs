/*
 * Gives one static entry point to the download, decompression, HTTP, update and asset systems.
 * DownloadLarge and DownloadSmall route to DownloadBundle or DownloadFile, which run the
 * WaitForWWW coroutine on the WWWLoader singleton to fetch, check size and CRC, write to disk and
 * report back. Unzip and FileCRC pack their arguments into a CompressTask queued on the CDN
 * manager's decompressor. The Unzip, FileCRC and BestHTTP callbacks are wrapped so they are
 * skipped once GameFrame.IsQuitted is set. Most other members forward straight to singletons or
 * set their static fields.
 */
using System;
using System.Collections.Generic;
using ConfigData;
using LuaInterface;
using UnityCommon;
using UnityEngine;
using Common;
using Loaders;
using UnityEngine.Events;
using Lua;
using AssetBundleBuilder;
using CompressHelper;
using System.IO;
using System.Threading;
using UnityEngine.Networking;
using UpdateSystem;
using WebHelper;
namespace Helpers
{
    /// <summary>
    /// 资源加载相关Helper,负责真正管理URI的意义
    /// </summary>
    public static class ResourceHelper
    {
        /// <summary>
        /// The download helpers fill it as follows: code is 0 for success and 1 for failure,
        /// stateCode is the expected file length, customID is the save path, and lastError is the
        /// error text.
        /// </summary>
        public delegate void OnDownloadCallback (int code, int stateCode, string customID, string lastError);

        /// <summary>
        /// The where argument picks the target: "bundle" saves under the writable AssetBundle
        /// directory, and any other value writes to savePath as given. Every completion, success or
        /// failure, ends in one call to OnDownload.
        /// </summary>
        public static void DownloadLarge (string url, string savePath, string where, ResourceHelper.OnDownloadCallback OnDownload, System.Action<int, int> onProgress = null, int fileLen = 0, string fileCRC = null)
        {
            long crc;
            // An empty, null or non-numeric fileCRC parses to 0, which turns the CRC check off.
            // For example "305419896" enables the check, but null does not.
            long.TryParse(fileCRC, out crc);
            if (where == "bundle")
            {
                DownloadBundle(url, savePath, fileLen, crc, delegate(string filePath, string error)
                {
                    // Reports fileLen rather than the number of bytes received, and savePath
                    // rather than the filePath handed back by the download.
                    OnDownload(!string.IsNullOrEmpty(error) ? 1 : 0, fileLen, savePath, error);
                });
            }
            else
            {
                // savePath is passed as both the identifier and the absolute write path.
                DownloadFile(url, savePath, savePath, fileLen, crc, delegate(string filePath, string error)
                {
                    OnDownload(!string.IsNullOrEmpty(error) ? 1 : 0, fileLen, savePath, error);
                });
            }
        }

        public static void DownloadSmall (string url, string bundleName, string customID, ResourceHelper.OnDownloadCallback OnDownload, System.Action<int, int> onProgress = null, int fileLen = 0, string fileCRC = null)
        {
            // bundleName becomes the save path and customID becomes the where switch, so only
            // customID "bundle" saves into the AssetBundle directory.
            DownloadLarge(url, bundleName, customID, OnDownload, onProgress, fileLen, fileCRC);
        }

        /// <summary>
        /// Carries one job to the decompression manager through IUnCompressTask. It holds either a
        /// file name or an in-memory stream as the source, a destination folder, an expected CRC,
        /// and the isZip mode, which Unzip sets to true and FileCRC sets to false.
        /// </summary>
        public class CompressTask :IUnCompressTask
        {
            public string   zipFileName;
            public string   destFoldName;
            public string   fileCRC;
            public bool     isZip;
            public MemoryStream zipfileContent;
            public System.Action<int> finishCallback;

            public string getZipFileName()
            {
                return zipFileName;
            }

            public string getDestFoldName()
            {
                return destFoldName;
            }

            public string getFileCRC()
            {
                return fileCRC;
            }

            public bool IsZip()
            {
                return isZip;
            }

            public MemoryStream getMemoryStream()
            {
                return zipfileContent;
            }

            /// <summary>
            /// The state code reaches the caller as an int. The callback is cleared after its first
            /// run, so each task expects a single completion report.
            /// </summary>
            public void OnFinishUnCompress (CommonStateCode eCode)
            {
                finishCallback((int)eCode);
                finishCallback = null;
            }
        }

        public static void Unzip(string zipFileName, string destFoldName, string fileCRC, System.Action<int> finishCallback)
        {
            
			// Wraps the caller's callback so results arriving after GameFrame.IsQuitted is set are
			// dropped instead of delivered.
			System.Action<int> callback = (code) =>
			{
				if (GameFrame.IsQuitted)
					return;
				
				finishCallback( code );
			};


            CompressTask task = new CompressTask();
            task.zipFileName    = zipFileName;
            task.destFoldName   = destFoldName;
            task.fileCRC        = fileCRC;
            task.isZip          = true;
            task.finishCallback = callback;

            // Returns at once; the result arrives later through OnFinishUnCompress.
            UpdateHelper.CDNManager.getInstance().UncompressMgr.SendTask(task);

        }

        [NoToLua]
        public static void Unzip(string zipFileName, byte[] zipfileContent, string destFoldName, string fileCRC, System.Action<int> finishCallback)
        {
            System.Action<int> callback = (code) =>
            {
                if (GameFrame.IsQuitted)
                    return;

                finishCallback(code);
            };

            CompressTask task = new CompressTask();
            task.zipFileName = null;
            // The source is the byte array wrapped in a MemoryStream, with zipFileName left null.
            task.zipfileContent = new MemoryStream(zipfileContent);
            task.destFoldName = destFoldName;
            task.fileCRC = fileCRC;
            task.isZip = true;
            task.finishCallback = callback;

            UpdateHelper.CDNManager.getInstance().UncompressMgr.SendTask(task);

        }


        public static void FileCRC(string zipFileName, string destFoldName, string fileCRC, System.Action<int> finishCallback)
        {
           
			System.Action<int> callback = (code) =>
			{
				if (GameFrame.IsQuitted)
					return;

				finishCallback( code );
			};

            CompressTask task = new CompressTask();
            task.zipFileName = zipFileName;
            task.destFoldName = destFoldName;
            task.fileCRC = fileCRC;
            // Same task shape as Unzip, but with isZip set to false.
            task.isZip = false;
            task.finishCallback = callback;

            UpdateHelper.CDNManager.getInstance().UncompressMgr.SendTask(task);
        }

        public delegate void OnHttpReceivedCallback(int state, bool response, int code, string message);

        /// <summary>
        /// Builds a new BestHTTPRequestText for each call. Prepare must run before Send, and the
        /// CommonStateCode result reaches the caller as an int.
        /// </summary>
        public static void HttpRequest(string url, int methodTypeInput, bool isKeepAlive, bool disableCache, ResourceHelper.OnHttpReceivedCallback finishCallback)
        {
            BestHTTPRequestText web = new BestHTTPRequestText ();
            BestHTTPRequestText.OnReceivedCallback onReceived = delegate (CommonStateCode state, bool response, int code, string message) {
                if (GameFrame.IsQuitted)
                    return;

                finishCallback ((int)state, response, code, message);
            };
            
            web.Prepare(url, methodTypeInput, isKeepAlive, disableCache, onReceived);
            web.Send();
        }

        public static void HttpRequestWithArgs(string url, int methodTypeInput, string args, bool utf8, bool withBOM, bool isKeepAlive, bool disableCache, ResourceHelper.OnHttpReceivedCallback finishCallback)
        {
            BestHTTPRequestText web = new BestHTTPRequestText ();
            BestHTTPRequestText.OnReceivedCallback onReceived = delegate (CommonStateCode state, bool response, int code, string message) {
                if (GameFrame.IsQuitted)
                    return;

                finishCallback ((int)state, response, code, message);
            };
            
            web.Prepare(url, methodTypeInput, isKeepAlive, disableCache, onReceived);
            // The raw body args is set between Prepare and Send, together with the utf8 and
            // withBOM flags.
            web.SetRawData(args, utf8, withBOM);
            web.Send();
        }

        public static int HttpGetRequest (string url, System.Action<string, string> callback = null)
        {
            // Returns the request id from WWWRequest; pass it to CancelHttpRequest to abort the
            // request.
            return UnityCommon.SharedSingletonBehaviour<WWWRequest>.Instance.HttpGetRequest( url, callback );
        }

        public static int HttpPostRequest (string url, string[] args, System.Action<string, string> callback = null)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>();
            // args is a flat key/value list, so {"a","1","b","2"} becomes a=1 and b=2. An odd
            // length makes args[i + 1] throw, and a repeated key makes Add throw.
            for (int i = 0; i < args.Length; i += 2 )
                postData.Add( args[ i ], args[ i + 1 ] );

            return UnityCommon.SharedSingletonBehaviour<WWWRequest>.Instance.HttpPostRequest( url, postData, callback );
        }

        /// <summary>
        /// Uses the same pairing as HttpPostRequest but passes no callback, so the reply is not
        /// reported.
        /// </summary>
        public static int HttpPostBI (string url, string[] args)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i += 2 )
                postData.Add( args[ i ], args[ i + 1 ] );

            return UnityCommon.SharedSingletonBehaviour<WWWRequest>.Instance.HttpPostRequest( url, postData, null );
        }

        public static void CancelHttpRequest (int id)
        {
            UnityCommon.SharedSingletonBehaviour<WWWRequest>.Instance.CancelHttpRequest( id );
        }

        public static void CancelAllHttpRequest ()
        {
            UnityCommon.SharedSingletonBehaviour<WWWRequest>.Instance.CancelAllHttpRequest();
        }

        public static void ReLoadBinaryBundle()
        {
            ConfigData.DataLoader.LoadBinaryBundle();
        }

        public static void ReLoadConfigBundle()
        {
            ConfigData.DataLoader.LoadConfigBundle();
        }

        //-----------------------------------------------------

        public static bool CheckVersionDownloadBaseLua (int appSvnVersion)
        {
            return SharedSingletonBehaviour<UpdateSystem.UpdateManager>.Instance.CheckVersionDownloadBaseLua( appSvnVersion );
        }

        /// <summary>
        /// The group operations from here on forward to the UpdateManager singleton and return its
        /// values unchanged.
        /// </summary>
        public static float DownloadGroup (int groupid, bool checkFileExists, int maxDownloadCount, System.Action<float, string, float> progress, System.Action<string, int, int> result)
        {
            return SharedSingletonBehaviour<UpdateSystem.UpdateManager>.Instance.DownloadGroup( groupid, checkFileExists, maxDownloadCount, progress, result );
        }

        public static float SetDownloadGroup (int groupid, bool checkFileExists, System.Action<float, string, float> progress, System.Action<string, int, int> result)
        {
            return SharedSingletonBehaviour<UpdateSystem.UpdateManager>.Instance.SetDownloadGroup( groupid, checkFileExists, progress, result );
        }

        public static float SetDownloadGroupForFileCount (int groupid, bool checkFileExists, System.Action<float, string, float> progress, System.Action<string, int, int> result)
        {
            return SharedSingletonBehaviour<UpdateSystem.UpdateManager>.Instance.SetDownloadGroupForFileCount( groupid, checkFileExists, progress, result );
        }

        public static bool StartDownloadGroup (int maxDownload)
        {
            return SharedSingletonBehaviour<UpdateSystem.UpdateManager>.Instance.StartDownloadGroup( maxDownload );
        }

        public static void StopDownloadGroup (int maxDownload)
        {
            UnityCommon.SharedSingletonBehaviour<UpdateSystem.UpdateManager>.Instance.Stop();
        }

        public static void StartFetchCache (string[] files)
        {
            UnityCommon.SharedSingletonBehaviour<UpdateSystem.UpdateCacheManager>.Instance.FetchCache( files );
        }

        public static void PauseFetchCache (bool flag)
        {
            // Pausing disables the cache manager component: flag true sets enabled to false, which
            // stops Unity calling its per-frame methods.
            UnityCommon.SharedSingletonBehaviour<UpdateSystem.UpdateCacheManager>.Instance.enabled = !flag;
        }

        /// <summary>
        /// Writes straight into the WWWLoader singleton's check interval and download limit fields.
        /// </summary>
        public static void SetDownloadParam (float checkinterval, int count)
        {
            SharedSingletonBehaviour<UpdateSystem.WWWLoader>.Instance.m_downloadTimeCheckInterval = checkinterval;
            SharedSingletonBehaviour<UpdateSystem.WWWLoader>.Instance.m_downloadingMax = count;
        }

        public static void SetUpdateParam (int GCInterval)
        {
            UpdateSystem.UpdateManager.GCInteval = GCInterval;
        }

        public static void DownloadCDNData (string serverUrl, string[] args, System.Action<string, string> callback)
        {
            UnityCommon.SharedSingletonBehaviour<UpdateSystem.UpdateManager>.Instance.DownloadCDNData( serverUrl, args, callback );
        }

        public static void SetCDNBaseURL (string url)
        {
            UnityCommon.SharedSingletonBehaviour<UpdateSystem.UpdateManager>.Instance.SetCDNBaseURL( url );
        }

        public static void DownloadFileListManifest (string resUrl, System.Action<string, int> callback)
        {
            UnityCommon.SharedSingletonBehaviour<UpdateSystem.UpdateManager>.Instance.DownloadFileListManifest( resUrl, callback );
        }

        public static void UpdateManager_DeleteGroup (int groupid, int deleteFilePreframe, System.Action callback)
        {
            UnityCommon.SharedSingletonBehaviour<UpdateSystem.UpdateManager>.Instance.DeleteGroup( groupid, deleteFilePreframe, callback );
        }

        public static void UpdateManager_ReInstall (int flag, System.Action callback)
        {
            // The flag is stored under INSTALL_FLAG in the version data before ReInstall starts.
            AppDataModel.SetVersionJsonByKey("INSTALL_FLAG", flag);
            UnityCommon.SharedSingletonBehaviour<UpdateSystem.UpdateManager>.Instance.ReInstall(flag, callback);
        }

        public static void UpdateManager_DeleteAll (int deleteFilePreframe, System.Action callback)
        {
            UnityCommon.SharedSingletonBehaviour<UpdateSystem.UpdateManager>.Instance.DeleteAll( deleteFilePreframe, callback );
        }

        public static void SetDownloadCRCOptions (bool updateCRC, bool cacheCRC, bool assetCRC)
        {
            // Sets three independent static CRC switches, one each for the update manager, the
            // cache manager and the AssetBundle loader.
            UpdateSystem.UpdateManager.IsCheckCRC = updateCRC;
            UpdateSystem.UpdateCacheManager.IsCheckCRC = cacheCRC;
            AssetBundleWWWLoader.IsCheckCRC = assetCRC;
        }

        public static void UpdateScript_LoadGameObjectFromBundle (string assetBundleName, string assetName, UnityAction<GameObject> callback, bool syncAB = true, bool syncAsset = true)
        {
            // Loads through AssetLoader at mid priority and hands the loaded GameObject to
            // callback. A null callback is allowed, and the result is then ignored.
            AssetLoader.LoadAssetAsGameObject(null, assetBundleName, assetName, false, 0, (object[] args, GameObject sp, IAssetRef assetRef) =>
            {
                if (null != callback)
                {
                    callback(sp);
                }
            }, null, eABLoadPriority.eMid);
        }

        public static CSGUIWindowLua UpdateScript_CreateWindow (GameObject prefab, int canvasIndex, string abname)
        {
            return UIManager.CreateWindow(prefab, canvasIndex, abname);
        }

        public static void UpdateScript_CloseUILoading()
        {
            // Returns silently when no startup UI exists.
            if (UIApplicationStartup.Instance == null) return;

            UIApplicationStartup.Instance.CloseUI();
        }

        public static void UpdateScript_BindUILoading(CSGUIWindowLua window)
        {
            if (UpdateScriptUtils.Instance == null)
                return;

            UpdateScriptUtils.Instance.BindUILoading(window);
        }

        public static void AssetBundleCacheManager_SetDependencies (string name, string[] dep)
        {
            AssetBundleCacheManager.SetDependencies( name, dep );
        }

        public static void AssetbundleProperty_MarkAssetBundleStatic (string name)
        {
            AssetbundleProperty.MarkAssetBundleStatic( name );
        }

        public static void AssetPoolLoader_Preload (string poolName, string assetBundle, string assetName)
        {
            AssetPoolLoader.Preload( poolName, assetBundle, assetName );
        }

        public static void AssetPoolLoader_SetCache (string poolName, string assetbundleName, string assetName, bool flag)
        {
            AssetPoolLoader.SetCache( poolName, assetbundleName, assetName, flag );
        }

        public static void AssetPoolLoader_ClearCache(string poolName)
        {
            // A null or empty pool name clears every pool instead of just one.
            if (string.IsNullOrEmpty(poolName))
            {
                AssetPoolLoader.ClearAllCache();
            }
            else
            {
                AssetPoolLoader.ClearCache( poolName );
            }
        }

        public static void ReloadRawData (string key)
        {
            ConfigData.RawDataConfig.s_RawDataDictAll[ key ].ReadAll();
        }

        public static void ReloadAllRawData()
        {
            var dict = ConfigData.RawDataConfig.s_RawDataDictAll;
            foreach(var itrKeyValue in dict)
            {
                itrKeyValue.Value.ReadAll();
            }
        }

        /// <summary>
        /// unity学习之NetworkReachability
        /// NetworkReachability是一个枚举：
        /// enum NetworkReachability
        ///{
        ///NotReachable——互联网不可用
        ///ReachableViaCarrierDataNetwork——通过载波数据网络可用
        ///ReachableViaLocalAreaNetwork——通过局域网络可用
        /// }
        /// </summary>
        /// <returns></returns>
        public static int GetNetworkReachability()
        {
            // The enum is returned as an int: 0 for NotReachable, 1 for the carrier data network,
            // and 2 for the local area network.
            return (int)Application.internetReachability;
        } 

        public static void SetUseBestHTTP(bool flag)
        {
            UpdateDefines.useBestHTTP = flag;
        }

        public static void StartWWWLogGroup(int groupID, bool flag)
        {
            if (flag)
                UpdateDefines.StartWWWLogGroup(groupID);
            else
                UpdateDefines.StopWWWLogGroup(groupID);

        }
        //0 下载完成, >0 进行中，<0 尚未开始
        public static float UpdateManager_CheckDownloadInGroup(int groupid)
        {
            return UpdateSystem.UpdateManager.Instance.CheckDownloadInGroup(groupid);
        }

        public static float UpdateManager_GetGroupSize(int groupid)
        {
            return UpdateSystem.UpdateManager.Instance.GetGroupSize(groupid);
        }

        //获取某个packid的的文件大小
        public static float UpdateManager_GetPackSize(int packId)
        {
           return UpdateSystem.UpdateManager.Instance.GetPackSize(packId);
        }

        //当前进行下载的包 还有多少没有下载完成
        public static float UpdateManager_CheckDownloadInPack(int packId)
        {
            return UpdateSystem.UpdateManager.Instance.CheckDownloadInPack(packId);
        }

        public static bool UpdateManager_CheckDownloadedAll()
        {
            return UpdateSystem.UpdateManager.Instance.CheckDownloadedAll();
        }

        public static int[] UpdateManager_GetNeedDownloadGroupInPack(int packId)
        {
            return UpdateSystem.UpdateManager.Instance.GetNeedDownloadGroupInPack(packId);

        }

        public static int[] UpdateManager_GetPackFileCount(int packId)
        {
            return UpdateSystem.UpdateManager.Instance.GetPackFileCount(packId);

        }

        //1、通过依赖关系获取ab影响的所有assetbundle文件大小。2、通过写入的文件信息获取目标ab大小
        public static float UpdateManager_GetFileSize(string abName)
        {
            return UpdateSystem.UpdateManager.Instance.GetFileSize(abName);
        }

        public static void UpdateManager_InitPackInfo()
        {
            UpdateSystem.UpdateManager.Instance.InitPackInfo();
        }

        public static void UpdateManager_InitGroupList(int[] groupList)
        {
            UpdateSystem.UpdateManager.Instance.InitGroupList(groupList);
        }

        public static void FileWriteThread_UseThread (bool flag)
        {
            UpdateSystem.FileWriteThread.s_UseThread = flag;
        }

        public static void ThreadPool_SetMaxThreads (int workerThreads, int completionPortThreads)
        {
            // ThreadPool.SetMaxThreads refuses values below the processor count or below the
            // current minimums. Its bool result is dropped here, so a refused request leaves the
            // limits as they were.
            ThreadPool.SetMaxThreads( workerThreads, completionPortThreads );
        }

        public static string[] WWWLoader_GetDownloading()
        {
            return UnityCommon.SharedSingletonBehaviour<UpdateSystem.WWWLoader>.Instance.GetDownloading();
        }

        public static string[] WWWLoader_GetWaiting()
        {
            return UnityCommon.SharedSingletonBehaviour<UpdateSystem.WWWLoader>.Instance.GetWaiting();
        }


        public static void UpdateDefine_SetTimeout (int bundleTimeout, int webTimeout)
        {
            // Stored in static fields of UpdateDefines and shared by all code that reads them.
            UpdateSystem.UpdateDefines.downloadAssetbundleTimeout = bundleTimeout;
            UpdateSystem.UpdateDefines.webRequestTimeout = webTimeout;
        }

        /// <summary>
        /// Coroutine that downloads url, verifies it and writes it to savePath. The steps run in
        /// this order: request, success check, size check when fileSize is above 0, CRC check when
        /// crc is not 0 and the size matched, then the path check and the write. For example, a
        /// fileSize of 1024 with 1000 bytes received sets "wrong filesize" and skips both the CRC
        /// and the write. callback gets filePath and the error, which is empty on success.
        /// </summary>
        static System.Collections.IEnumerator WaitForWWW (string url, string filePath, string savePath, int fileSize, long crc, System.Action<string, string> callback)
        {
            // Starts empty, so a clean run reports an empty string rather than null, and callers
            // test it with IsNullOrEmpty.
            string error = string.Empty;

            using (UnityWebRequest www = UnityWebRequest.Get(url))
            {
                // Yields until the request finishes; the using block disposes the request
                // afterwards, even on an early failure.
                yield return www.Send();

                // On failure, IsUnityWebRequestFinishOK fills error and all later checks and the
                // write are skipped.
                if (UpdateSystem.UpdateDefines.IsUnityWebRequestFinishOK(www, url, out error))
                {
                    byte[] downloadedData = www.downloadHandler.data;

                    if (fileSize > 0 && fileSize != downloadedData.Length)
                    {
                        error = string.Format( "wrong filesize {0} {1} != {2}", url, fileSize, downloadedData.Length );
                    }
                    else if (crc != 0)
                    {
                        // SharpZipLib Crc32 runs over the whole buffer, and its Value is compared
                        // with the expected crc as a long.
                        var crcChecker = new ICSharpCode.SharpZipLib.Checksum.Crc32();
                        crcChecker.Reset();
                        crcChecker.Update( downloadedData );

                        if (crc != crcChecker.Value)
                        {
                            error = string.Format( "wrong crc {0} {1} != {2}", url, crc, crcChecker.Value );
                        }
                        else
                        {
                            // A matching CRC waits one frame before the write.
                            yield return null;
                        }
                    }

                    if (string.IsNullOrEmpty( error ))
                    {
                        try
                        {
                            // Any exception from the path check or the write is turned into its
                            // message, so the failure still reaches callback.
                            Common.FileHelper.CheckFileSavePath( savePath );
                            // WriteAllBytes replaces any existing file at savePath.
                            File.WriteAllBytes( savePath, downloadedData );
                        }
                        catch (Exception e)
                        {
                            error = e.Message;
                        }
                        // Waits one frame after the write attempt, whether it succeeded or not,
                        // before reporting.
                        yield return null;
                    }
                }
            }

            // Reached whether the download succeeded or failed, after the request has been
            // disposed, and it receives filePath rather than savePath.
            callback( filePath, error );
        }


        /// <summary>
        /// 下载bundle到可写的AssetBundle目录
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filePath"></param>
        /// <param name="callback"></param>
        public static void DownloadBundle(string url, string filePath, int fileSize, long crc, System.Action<string, string> callback)
        {
            // filePath is relative to the writable AssetBundle directory and is also the
            // identifier passed to callback.
            var savePath = Path.Combine(Common.GamePath.WritableAssetBundlePath, filePath);
            ResourceHelper.DownloadFile(url, filePath, savePath, fileSize, crc, callback);
        }

        //CDN 中的size, 本地中的正确size
        public static void DownloadFile (string url, string filePath, string savePath, int fileSize, long crc, System.Action<string, string> callback)
        {
            // The coroutine runs on the WWWLoader singleton, so it stops if that object is
            // destroyed or deactivated.
            SharedSingletonBehaviour<WWWLoader>.Instance.StartCoroutine( WaitForWWW( url, filePath, savePath, fileSize, crc, callback ) );
        }


    }
}
