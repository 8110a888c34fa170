/*
 * Boots the application from a Unity MonoBehaviour. Start keeps the app running in the background
 * with the screen awake, then runs the Initialize coroutine. Initialize sets up paths,
 * persistence, config data and managers. It reads the app config from streaming assets, overlays
 * it with a same-named file from the writable path, and copies many config switches into static
 * logging, update and debug settings. It then creates the looper that drives the message
 * dispatcher, the main network service and the update manager, keeps the GUI root across scene
 * loads, and finally switches the application state to install or loading based on stored versions
 * and the open count.
 */
using System.IO;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UpdateSystem;
using GameCore;
using Lua;
using LocalPersistences;
using UnityCommon;
using NetWorkUnit;
using Helpers;
using ConfigJson;
using Common;
using CSGUI;
using AssetBundleBuilder;
using Framework;

public class MainEntry : MonoBehaviour
{
    private bool isInit;

    private enum eStage
    {
        eStart = 0,
        eEnd
    }

    void Start()
    {
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        StartCoroutine(Initialize());
    }

    void OnDestroy()
    {
        Debug.Log("MainEntry OnDestroy");
    }

    // Initialize all system
    IEnumerator Initialize()
    {
        // Returns at once when isInit is set, so nothing below runs a second time in that case.
        if (isInit)
        {
            yield break;
        }

        Debug.Log("Start Initialize");

#region init persistent paths
        // Paths are initialized first because GamePath.WritablePath is read below for
        // RawDataConfig and the config file lookup.
        GamePath.Init();
        SceneDefault.Initialize();

        LocalPersistence.Instance().Init();
        LocalPersistence.Instance().LoadData();

        JsonData.Init();
        ConfigData.RawDataConfig.s_RootPath = GamePath.WritablePath;

        ManagerRoot.Create();
        TextParser.Init();

        MemoryManagement mem = MemoryManagement.Instance;

        // skip a frame
        yield return null;
#endregion

        // The same config file name is looked up twice: under streaming assets through WWW, and as
        // a plain file under the writable path.
        string appCfgFile = JsonConfigMgr.AppConfig_FILENAME;

        string internalAppConfigPath = GamePath.WritablePath + JsonConfigMgr.AppConfig_FILENAME;

        PropertiesReader AppConfig = null;


        string intrAppCfgPath;
        intrAppCfgPath = Path.Combine(GamePath.StreamingAssetsURL, appCfgFile);

        WWW intrAppCfgReq =  new WWW(intrAppCfgPath);
        yield return intrAppCfgReq;
        // A failed streaming-assets read is only logged, so the writable-path file can still
        // supply the whole config.
        if (intrAppCfgReq.error != null)
        {
            Debug.LogError("unable to load any AppConfig " + intrAppCfgReq.error);
        }
        else
        {
            AppConfig = PropertiesReader.Load(intrAppCfgReq.text,':');
        }

        intrAppCfgReq.Dispose();

        PropertiesReader ExternalAppConfig = null;
        // Keys from the writable-path file override the same keys from streaming assets. For
        // example, streaming has strict_mode:false and the writable file has strict_mode:true, so
        // the merged value is true. If only the writable file loads, it becomes the config as is.
        if (File.Exists(internalAppConfigPath))
        {
            ExternalAppConfig = PropertiesReader.LoadFormFile(internalAppConfigPath,':');
            if(ExternalAppConfig != null)
            {
                if (AppConfig == null)
                {
                    AppConfig = ExternalAppConfig;
                }
                else
                {
                    foreach(KeyValuePair<string,string> kv in ExternalAppConfig.AllProperties)
                    {
                        AppConfig.AllProperties[kv.Key] = kv.Value;
                    }
                }
            }
        }

        // With neither source loaded, the coroutine ends here and no application state change is
        // made.
        if ( AppConfig == null)
        {
            Debug.LogError("unable to load any AppConfig anywhere");
            yield break;
        }

        // SetAppConfig runs before the AppDataModel version and config getters below.
        AppDataModel.SetAppConfig(AppConfig);
        int AppVersion = AppDataModel.GetAppResourceVersion();
        int openAppCount = AppDataModel.GetOpenAppCount();
        bool dataFromBundle = AppDataModel.GetDataFromeBundle();


        int WritablePathVersion = AppDataModel.GetResourceVersion();

        bool defaultEnableFileLog = false;
        UnityCommon.GameLogger.enableFileLog = AppDataModel.AppConfig_GetBool("log.enableFileLog", defaultEnableFileLog);

        Lua.LuaManager.dumpStack = AppConfig.GetBool("log.dumpStack", true);

        // Bugly receives the larger of the two versions: AppVersion 3 with WritablePathVersion 5
        // passes 5.
        InitBuglySDK(AppVersion, Mathf.Max(AppVersion, WritablePathVersion));
        DeviceHelper.Initialize();

        bool strict_mode = AppConfig.GetBool("strict_mode", false);
        // Strict mode only registers the error box; when it is off, nothing is changed here.
        if (strict_mode)
        {
            CSGUIManager.Instance.RegisterShowErrorBox(true);
        }


        string AssetBundlePath = AppConfig.GetString("assetBundlePath");
        OptionInterface.GameLogic_ServerID_DisplayOffset = AppConfig.GetInt("serverID_DisplayOffset");
        
        // The steps run in this order: set the platform name from assetBundlePath, then initialize
        // the bundle paths, then call DumpPaths.
        Utility.SetupPlatformName(AssetBundlePath);
        GamePath.InitAssetBundlePaths();

        GamePath.DumpPaths();

        yield return new WaitForEndOfFrame();

        SystemManager.Instance.Init();

        // The dispatcher and the main network service are both registered on one looper, and
        // UpdateManager is attached to the looper's GameObject.
        Looper looper = Looper.Create();
        NetWorkService mainNet = new NetWorkService(0);

        NetworkManager.Instance.SetNetWorkService(mainNet);

        looper.AddLoopAble(MsgDispatcher.Instance);
        looper.AddLoopAble(mainNet);
        looper.gameObject.AddComponent<UpdateSystem.UpdateManager>();
                   


        //-------------------- lua debug
        LuaConst.zbsDir=AppConfig.GetString("zbsDir");
        // The debugger opens only when zbsDir is non-empty and openZbsDebugger is true. An empty
        // zbsDir forces it off whatever the flag says.
        if(string.IsNullOrEmpty(LuaConst.zbsDir) == true)
        {
            LuaConst.openLuaDebugger = false;
        }
        else
        {
            LuaConst.openLuaDebugger = AppConfig.GetBool("openZbsDebugger", false);
        }

        
        //-------------------- SetUpdateConfig
        UpdateDefines.useBestHTTP = AppConfig.GetBool("updateManager.useBestHTTP", false);
        UpdateDefines.logWWW = AppConfig.GetBool("updateManager.logWWW", true);
        WWWLoader.Log = AppConfig.GetBool("updateManager.WWWLoader.Log", false);
        UpdateDefines.IsSaveAsJson = AppConfig.GetBool("updateManager.isSaveAsJson", false);
        UpdateDefines.UpdateLog = AppConfig.GetBool("updateManager.updateLog", false);
        UpdateDefines.UpdateLogFile = AppConfig.GetBool("updateManager.updateLogFile", false);
        // This value can be overwritten a few lines below: when visible logging is enabled,
        // visibleLog.www replaces it.
        UpdateDefines.logWWWOnGUI = AppConfig.GetBool("updateManager.logWWWOnGUI");

        // lua
        UIManager.supportToastLog = AppConfig.GetBool("supportToastLog");
        ReleaseAssetController.supportToastLog = AppConfig.GetBool("supportToastLog.releaseAsset", false);
        SceneMap.MapLoader.EnableLog = AppConfig.GetBool("MapLoader.enableLog", false);
        UpdateSystem.WWWRequest.enableLog = AppConfig.GetBool("WWWRequest.enableLog", false);

        // log
        VisibleLogger.enableLog = AppConfig.GetBool("visibleLog.enable", false);
        // With visible logging off, the VisibleLogger instance is disabled. With it on, Unity log
        // messages are forwarded only if visibleLog.log is also true.
        if (VisibleLogger.enableLog)
        {
            if(AppConfig.GetBool("visibleLog.log"))
            {
                Application.logMessageReceived += VisibleLogger.OnLogMessageReceived;
            }
            VisibleLogger.logEffect = AppConfig.GetBool("visibleLog.effect", false);
            VisibleLogger.logEntity = AppConfig.GetBool("visibleLog.entity", false);
            VisibleLogger.logWWW = AppConfig.GetBool("visibleLog.www", false);

            UpdateDefines.logWWWOnGUI = VisibleLogger.logWWW;
        }
        else
        {
            VisibleLogger.Instance.enabled = false;
        }

        Debug.LogFormat("AppVersion = {0} WritablePathVersion = {1} openAppCount = {2} dataFromBundle = {3}"
                        ,AppVersion, WritablePathVersion, openAppCount, dataFromBundle);

#region load ui

        // The GUI root is looked up by name and kept alive across scene loads before the state
        // change below.
        GameObject ui_root=GameObject.Find("GUI_ROOT");
        GameObject.DontDestroyOnLoad(ui_root);

        yield return new WaitForEndOfFrame();
#endregion


        // check if openning a new APP.
        // overwrite err
        // open app count err.
        // assume U3D engine update
        string U3DVesionKey = "UnityEngine.version";
        int appU3DVersion = AppDataModel.AppConfig_GetInt(U3DVesionKey);
        int localU3DVersion = AppDataModel.GetVersionJsonByKey(U3DVesionKey);
        // Install is chosen when any check fails. For example, AppVersion 12 with
        // WritablePathVersion 10 installs, and so does a zero open count or a stored engine
        // version older than the app config's.
        if (AppVersion == 0
            || openAppCount <= 0
            || AppVersion > WritablePathVersion
            || localU3DVersion == 0
            || appU3DVersion > localU3DVersion)
        {
            FirstInstallScript.sAppVersion = AppVersion;
            FirstInstallScript.sWritablePathVersion = WritablePathVersion;
            ApplicationStateController.ChangeState(ApplicationStateController.eApplicationState.eInstall);
        }
        else
        {
            // On a normal launch the open count is incremented and saved, for example 3 becomes 4,
            // before the state changes to loading.
            ++openAppCount;
            AppDataModel.SetOpenAppCount(openAppCount);
            ApplicationStateController.ChangeState(ApplicationStateController.eApplicationState.eLoading);
        }       

    }
#region SDK


    /// <summary>
    /// Reads openBugly, which defaults to true. When it is enabled, the crash reporter is given a
    /// version string built from the second argument.
    /// </summary>
    private void InitBuglySDK(int appVersion, int version)
    {

        bool isEnable = AppDataModel.AppConfig_GetBool("openBugly", true);

        if (!isEnable)
        {
            Debug.Log("com.solrizo.game C# 不启动Bugly");
        }
        else
        {
            Debug.Log("com.solrizo.game C# 启动Bulgy");
            // A version of 5 gives "5.build23".
            string appVerString = string.Format("{0}.build{1}", version, 23);
            IBugly bugly = TencentBugly.Instance;

            bugly.SetAppVersion(appVerString);
        }

    }

    private void InitUWAGOT()
    {
    }
#endregion     
    const string BuglyAppIDForiOS = "";
    const string BuglyAppIDForAndroid = "YOUR_BUGLY_APP_ID";
    static Application.LogCallback logCallback;

}
