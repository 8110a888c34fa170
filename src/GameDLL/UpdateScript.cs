/*
 * Runs the startup sequence. Start adds UpdateScriptUtils and a disabled loading component whose
 * type comes from GameDLLBridge.GameDLLLoader.LoadScriptType, then runs DOStart. DOStart reads the
 * app config flags and creates the loader objects. It waits for UpdateManager to initialise, then
 * for AssetBundleCacheManager after its paths are set. It then registers for the Lua load-finished
 * event, loads the startup bundles, creates LuaManager and the game-mode objects, and finally
 * queues the init-UI message. When the Lua event arrives, this script turns itself off and turns
 * the loading component on.
 */
using System.Collections;
using UnityEngine;


namespace GameDLL
{
    public class UpdateScript: MonoBehaviour
    {
        public static UpdateScript Instance;

        bool _mIsUpdateFinished;
        PropertiesReader mAppConfig;
        MonoBehaviour LoadingScriptComponent;
        void Start()
        {
            Instance = this;

            gameObject.AddComponent<UpdateScriptUtils>();
			// The component is added now but stays disabled until OnLuaUpdateFinish switches
			// control to it.
			LoadingScriptComponent = gameObject.AddComponent(GameDLLBridge.GameDLLLoader.LoadScriptType) as MonoBehaviour;
			LoadingScriptComponent.enabled = false;
            StartCoroutine(DOStart());
        }
        IEnumerator DOStart()
        {
            //appconfig
            mAppConfig = AppDataModel.GetAppConfig();

            //配置
            //读包内资源
            ConfigData.DataLoader.s_data_from_bundle = true;
            //读服务器资源
			ConfigData.DataLoader.s_data_from_bundle = AppDataModel.AppConfig_GetBool("data_from_bundle", true);
            // Lua loading follows the same bundle flag as config data. That flag comes from the
            // app config and defaults to true.
            LuaConst.loadFromBundle = ConfigData.DataLoader.s_data_from_bundle;

			LuaConst.enableLuaLooper = AppDataModel.AppConfig_GetBool("enableLuaLooper", false);

            //初始化组件
            AssetBundleIntialize();

            //加载版本信息，对比本地是否存在
            UpdateSystem.UpdateManager updateManager = UnityCommon.SharedSingletonBehaviour<UpdateSystem.UpdateManager>.Instance;
            // The update manager finishes initialising before the asset bundle loader and cache
            // are set up.
            yield return StartCoroutine(updateManager.Initialize());
            AssetBundleBuilder.AssetBundleWWWLoader.Initialize();
            //初始化AB内组件
            AssetBundleBuilder.AssetBundleCacheManager.SetAssetBundleWritablePath(Common.GamePath.WritableAssetBundlePath);
            AssetBundleBuilder.AssetBundleCacheManager.SetAssetBundleStreamingPath(Common.GamePath.StreamingAssetsAssetBundlePath);
            // Both cache paths are set before Initialize runs, so the cache starts with them in
            // place.
            yield return StartCoroutine(AssetBundleBuilder.AssetBundleCacheManager.Initialize());

            //初始化lua

            GameCore.MsgDispatcher.AddEventListener(GameCore.GlobalEventType.LUAMANAGER_LOAD_FINISH, OnLuaUpdateFinish);


            //tableData bundle放到lua资源加载

            ConfigData.DataLoader.LoadStartupBundles();

            // Waits one frame after the startup bundles are queued. The finish listener is already
            // registered before LuaManager is created here.
            yield return null;
            Lua.LuaManager.Create(ManagerRoot.GetRoot(), false);
            Lua.LuaManager.Singleton.AddLuaReference(UnityCommon.Singleton<Framework.ScriptEventInterface>.Instance());

            //初始化
            LoaderIntialize();

            yield return null;
			//lua更新完成，发送开始进入游戏界面
			GameCore.MsgDispatcher.SendMessageDelay (GameCore.GlobalEventType.APPLICATION_EVT_UPDATE_INITUI);
			Debug.Log ("APPLICATION_EVT_UPDATE_INITUI");

        }


        /// <summary>
        /// assetbundle管理器
        /// </summary>
        void AssetBundleIntialize()
        {
            // Needs a scene object named SoundRoot. Find returns null when there is none, and the
            // AddComponent call would then throw.
            GameObject _SoundRoot = GameObject.Find("SoundRoot");   
            _SoundRoot.AddComponent<GameCore.SoundManager>();

			// All loader singletons share this root, which DontDestroyOnLoad keeps alive across
			// scene loads.
			GameObject _LoadersRoot = new GameObject("#Loaders");
            //场景资源加载类
			_LoadersRoot.AddComponent<SceneMap.SceneLoader>();
            //地图资源加载类
			_LoadersRoot.AddComponent<SceneMap.MapLoader>();

            //缓存管理器
			_LoadersRoot.AddComponent<UpdateSystem.UpdateCacheManager>();

			_LoadersRoot.AddComponent<UpdateSystem.WWWLoader>();
			_LoadersRoot.AddComponent<UpdateSystem.WWWRequest>();
			_LoadersRoot.AddComponent<UpdateSystem.WWWRequest_BISystem>();
			_LoadersRoot.AddComponent<ConfigData.DataLoader>();
            PoolSystem.CachedAssetGroupDynamic cached_asset_group_dynamic = _LoadersRoot.AddComponent<PoolSystem.CachedAssetGroupDynamic>();
            PoolSystem.AssetCacheManager assetcachemgr = _LoadersRoot.AddComponent<PoolSystem.AssetCacheManager>();
            // The cache manager gets the dynamic group that was added to the same root just above.
            assetcachemgr.m_CachedAssetGroupDynamic = cached_asset_group_dynamic;
			DontDestroyOnLoad(_LoadersRoot);

		}

              

		/// <summary>
		/// loader初始化
		/// </summary>
		void LoaderIntialize()
		{
            // The game-mode components share one root that persists across scene loads, like the
            // loaders root.
            GameObject GameModeManager = new GameObject("#GameModeManager");

            //gameobject的配置修改记得去修改CommandPool内同样的路径
            GameState.ARPGMode arpgmode = GameModeManager.AddComponent<GameState.ARPGMode>();
            arpgmode.GameModeName = "arpg";

			GameModeManager.AddComponent<GameState.GameModeManager>();
			GameModeManager.AddComponent<Lua.TimerHelper>();
			GameModeManager.AddComponent<Framework.ChatInterface>();
			GameModeManager.AddComponent<Framework.PlayerInput>();
            
            GameModeManager.AddComponent<GameState.Command.CommandPool>();
			DontDestroyOnLoad(GameModeManager);
		}

        /// <summary>
        /// Removes itself first so it handles the event only once. It then hands per-frame control
        /// from this script to the loading component.
        /// </summary>
        void OnLuaUpdateFinish(object[] args)
        {
            GameCore.MsgDispatcher.RemoveEventListener(GameCore.GlobalEventType.LUAMANAGER_LOAD_FINISH, OnLuaUpdateFinish);
            //更新完成，切换脚本
            enabled = false;
            LoadingScriptComponent.enabled = true;

        }

        /// <summary>
        /// Clears the static reference so it does not point to a destroyed component.
        /// </summary>
        protected void OnDestroy()
        {
            Instance = null;
        }
    }
}
