/*
 * Holds per-window layout overrides for the current device and applies them to UI prefab
 * instances. LoadConfig loads a JSON text asset that maps asset bundle names to per-resolution
 * layouts. Once both that data and a resolution ID are present, SetCurrentResolution keeps only
 * that resolution's entries in s_CurrentDeviceLayout and clears the full set, whichever of the two
 * arrives first. ApplyResolution then writes anchors, pivot, size, position and scale onto a
 * window root and its named children, shifting the position by a notch offset weighted by the
 * current landscape factor. The getters return the configured values, or zero when nothing is
 * configured.
 */
using System.Collections.Generic;
using GameCore;
using Loaders;
using Newtonsoft.Json;
using UIMotion;
using UnityEngine;
using UnityEngine.UI;

public static class CSGUIDeviceAutoFit
{

    /// <summary>
    /// Remembered so that a config arriving after the ID is set can still be filtered by it.
    /// </summary>
    public static string s_CurrentDeviceLayoutName;

    /// <summary>
    /// Full parsed config keyed by asset bundle name. It is emptied after filtering, so a later
    /// SetCurrentResolution with another ID finds nothing until LoadConfig runs again.
    /// </summary>
    private static Dictionary<string, CSGUIDeviceLayout> s_AllLayout = new Dictionary<string, CSGUIDeviceLayout>();
    /// <summary>
    /// Filtered result: asset bundle name to its layout for the current resolution ID. Windows
    /// absent here are left untouched.
    /// </summary>
    private static Dictionary<string, CSGUIDeviceLayoutResolution> s_CurrentDeviceLayout = new Dictionary<string, CSGUIDeviceLayoutResolution>();
    public static string s_DeviceLayoutContent = string.Empty; // 设备适配内容

    public static float s_landscapeLeftFactor = 1;        // 横屏向左方向(设备刘海一端)适配比例因子
    public static float s_landscapeRightFactor = -1;       // 横屏向右方向(非设备刘海一端)适配比例因子
    /// <summary>
    /// This factor multiplies each entry's direction, and a negative product counts as zero. With
    /// the defaults 1 and -1, an entry with direction 1 gets its notch offset only in left or plain
    /// landscape.
    /// </summary>
    public static float s_currentLandscapeFactor = 1;     // 横屏当前方向适配比例因子

    /// <summary>
    /// 设置横屏左右比例因子
    /// </summary>
    /// <param name="leftFactor"></param>
    /// <param name="rightFactor"></param>
    public static void SetLandscapeFactor(float leftFactor, float rightFactor)
    {
        s_landscapeLeftFactor = leftFactor;
        s_landscapeRightFactor = rightFactor;
        // Recomputes the current factor so the new values take effect for the present orientation.
        SetLandscape(Screen.orientation);
    }

    /// <summary>
    /// 设置横屏当前方向比例因子
    /// </summary>
    /// <param name="orientation"></param>
    public static void SetLandscape(ScreenOrientation orientation)
    {
        // Landscape is handled like LandscapeLeft. Portrait orientations keep the previous factor,
        // but the message below is still sent.
        if (orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.Landscape)
        {
            s_currentLandscapeFactor = s_landscapeLeftFactor;
        }
        else if (orientation == ScreenOrientation.LandscapeRight)
        {
            s_currentLandscapeFactor = s_landscapeRightFactor;
        }

        // Listeners are notified on every call, even when the factor did not change.
        MsgDispatcher.SendMessage(GlobalEventType.LANDSPACE_FACTOR_CHANGE);   // 注：可能和HUD设置冲突，只能设置的地方都加上判断
    }

    /// <summary>
    /// 游戏开始前设置配置
    /// </summary>
    /// <param name="resolutionID"></param>
    public static void SetCurrentResolution(string resolutionID)
    {
        // A null or empty ID keeps the previous name and layouts. This also makes
        // OnAssetLoadFinish's call a no-op when no ID has been set yet, so s_AllLayout is kept for
        // a later call.
        if (string.IsNullOrEmpty(resolutionID))
        {
            return;
        }
        s_CurrentDeviceLayoutName = resolutionID;
        // The old selection is dropped first, so an ID with no matching entries leaves no
        // overrides at all.
        s_CurrentDeviceLayout.Clear();
        foreach (KeyValuePair<string, CSGUIDeviceLayout> keyValue in s_AllLayout)
        {
            CSGUIDeviceLayoutResolution resolution = keyValue.Value.GetDeviceLayoutResolution(resolutionID);
            if (resolution != null)
            {
                s_CurrentDeviceLayout.Add(keyValue.Key, resolution);
            }
        }
        // The full set is freed once filtered; the same data only returns by loading the config
        // again.
        s_AllLayout.Clear();
    }

    /// <summary>
    /// 在资源打开时设置适配方式
    /// </summary>
    /// <param name="assetbundleName">就是prefab的路径+prefab名字</param>
    /// <param name="gameObject">就是prefab实例化出来的对象</param>
    static public void ApplyResolution(string assetbundleName, GameObject gameObject)
    {
        CSGUIDeviceLayoutResolution resolution = null;
        // Keys must match the asset bundle names used as keys in the JSON exactly.
        if (s_CurrentDeviceLayout.TryGetValue(assetbundleName, out resolution))
        {
            resolution.Apply(gameObject);
        }
    }

    /// <summary> 获取窗口调整后的坐标 </summary>
    /// <param name="assetBundleName">target窗口的包名(可从BaseWindow获取assetbundleName)</param>
    static public Vector3 GetWindowResolutionAnchoredPosition(string assetBundleName)
    {
        CSGUIDeviceLayoutResolution resolution = null;
        if (s_CurrentDeviceLayout.TryGetValue(assetBundleName, out resolution))
        {
            return resolution.resolutionInfo.anchoredPosition;
        }
        // Zero is returned both when the window is unconfigured and when it is configured at zero;
        // callers cannot tell these apart.
        return Vector3.zero;
    }

    /// <summary> 获取窗口的子节点调整后的坐标 </summary>
    /// <param name="assetBundleName">target窗口包名(可从BaseWindow获取assetbundleName)</param>
    /// <param name="childPath">子节点的路径(可从target窗口，上获取transform获取)</param>
    static public Vector3 GetWindowChildResolutionAnchoredPosition(string assetBundleName, string childPath)
    {
        CSGUIDeviceLayoutResolution resolution = null;
        if (s_CurrentDeviceLayout.TryGetValue(assetBundleName, out resolution))
        {
            return resolution.GetChildResolutionAnchoredPosition(childPath);
        }
        return Vector3.zero;
    }

    /// <summary> 获取窗口调整后的尺寸 </summary>
    /// <param name="assetBundleName">target窗口的包名(可从BaseWindow获取assetbundleName)</param>
    static public Vector2 GetWindowResolutionSizeDelta(string assetBundleName)
    {
        CSGUIDeviceLayoutResolution resolution = null;
        if (s_CurrentDeviceLayout.TryGetValue(assetBundleName, out resolution))
        {
            return resolution.resolutionInfo.sizeDelta;
        }
        return Vector2.zero;
    }

    /// <summary> 获取窗口的子节点调整后的尺寸 </summary>
    /// <param name="assetBundleName">target窗口的包名(可从BaseWindow获取assetbundleName)</param>
    /// <param name="childPath">子节点的路径(可从target窗口，上获取transform获取)</param>
    static public Vector2 GetWindowChildResolutionSizeDelta(string assetBundleName, string childPath)
    {
        CSGUIDeviceLayoutResolution resolution = null;
        if (s_CurrentDeviceLayout.TryGetValue(assetBundleName, out resolution))
        {
            return resolution.GetChildResolutionSizeDelta(childPath);
        }
        return Vector2.zero;
    }

    /// <summary>
    /// 加载配置数据
    /// </summary>
    static public void LoadConfig(string assetBundleName, string configName)
    {
        int atlasPriority = 1;
        // The loaded text is handled by OnAssetLoadFinish.
        AssetLoader.LoadAsset<TextAsset>(null, assetBundleName, configName, false, atlasPriority, OnAssetLoadFinish, null, AssetBundleBuilder.eABLoadPriority.eMid);
    }

    /// <summary>
    /// 数据加载完成之后
    /// </summary>
    /// <param name="data"></param>
    /// <param name="textAsset"></param>
    /// <param name="newAssetRef"></param>
    private static void OnAssetLoadFinish(object[] data, TextAsset textAsset, IAssetRef newAssetRef)
    {
        s_DeviceLayoutContent = textAsset.text;
        // The expected JSON is an object keyed by asset bundle name, each value holding a
        // resolutions map keyed by resolution ID. A JSON null result is replaced by an empty
        // dictionary so later lookups and loops still work.
        s_AllLayout = JsonConvert.DeserializeObject<Dictionary<string, CSGUIDeviceLayout>>(s_DeviceLayoutContent);
        if (s_AllLayout == null)
        {
            s_AllLayout = new Dictionary<string, CSGUIDeviceLayout>();
        }
        // Filters immediately if an ID was already set; otherwise this returns and waits for
        // SetCurrentResolution.
        SetCurrentResolution(s_CurrentDeviceLayoutName);
    }

    /// <summary>
    /// 窗口分辨率信息
    /// </summary>
    public class CSGUIDeviceLayoutResolution
    {
        /// <summary>
        /// 当前窗口分辨率布局信息
        /// </summary>
        public CSGUIDeviceLayoutResolutionInfo resolutionInfo;

        /// <summary>
        /// 当前窗口分辨率下,子节点的配置信息
        /// </summary>
        public Dictionary<string, CSGUIDeviceLayoutResolutionInfo> childsResolution;


        public CSGUIDeviceLayoutResolution()
        {
            resolutionInfo = new CSGUIDeviceLayoutResolutionInfo(); // 窗口布局
        }

        /// <summary>
        /// 应用配置
        /// </summary>
        public void Apply(GameObject gameObject)
        {
            // Disables and stops every UITransition in the hierarchy, and clears their enable and
            // disable hooks. This stops transitions from replaying when the window is later
            // enabled or disabled.
            if (resolutionInfo.isDislodgeAction) // 如果是脱离动作
            {
                UITransition[] components = gameObject.GetComponentsInChildren<UITransition>();
                if (components != null && components.Length > 0) // 移除所有动效播放
                {
                    for (int i = 0; i < components.Length; ++i)
                    {
                        components[i].enabled = false;
                        components[i].CallEntryWhenEnanbled = false; // 注，动效播放特殊，防止出现OnDisable、OnEanble有动效的情况

#pragma warning disable 0618
                        components[i].CallExitWhenDisable = false; // 注，动效播放特殊，防止出现OnDisable、OnEanble有动效的情况
#pragma warning restore 0618

                        components[i].StopTransition();
                    }
                }
            }

            RectTransform rt = gameObject.GetComponent<RectTransform>();
            if (rt != null)
            {
                // 角落
                // 1首先步骤，先设置刘海屏适配
                rt.anchorMin = resolutionInfo.anchorMin;
                rt.anchorMax = resolutionInfo.anchorMax;
                rt.pivot = resolutionInfo.pivot;
                rt.sizeDelta = resolutionInfo.sizeDelta;

                // 2 设置偏移
                float dir = resolutionInfo.direction * s_currentLandscapeFactor;
                if (dir < 0)
                {
                    dir = 0;
                }
                rt.anchoredPosition = resolutionInfo.anchoredPosition + resolutionInfo.offsetForBang * dir;
                rt.localScale = resolutionInfo.localScale;
            }

            // 窗口节点
            if (childsResolution != null)
            {
                var en = childsResolution.GetEnumerator();

                Transform trRoot = gameObject.transform;
                while (en.MoveNext())
                {
                    // The keys are paths relative to the window root, as taken by Transform.Find,
                    // so nested children can be addressed with slash-separated names. Keys with no
                    // matching node are skipped.
                    var secChild = trRoot.Find(en.Current.Key); // 子节点的名称
                    if (secChild != null) // 节点存在
                    {
                        RectTransform sec = secChild.GetComponent<RectTransform>();
                        if (sec != null) // 检测是否为界面，如果不是界面，不能进行界面适配
                        {
                            CSGUIDeviceLayoutResolutionInfo secInfo = en.Current.Value;

                            // 角落
                            // 1首先步骤，先设置刘海屏适配
                            sec.anchorMin = secInfo.anchorMin;
                            sec.anchorMax = secInfo.anchorMax;
                            sec.pivot = secInfo.pivot;
                            sec.sizeDelta = secInfo.sizeDelta;

                            // 2 设置偏移
                            float dir = secInfo.direction * s_currentLandscapeFactor;
                            if (dir < 0)
                            {
                                dir = 0;
                            }
                            sec.anchoredPosition = secInfo.anchoredPosition + secInfo.offsetForBang * dir;
                            sec.localScale = secInfo.localScale;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 移除节点配置
        /// </summary>
        public void RemoveChildResolutionInfo(string path)
        {
            // Does nothing when there is no child map or the path is absent.
            if (childsResolution != null && childsResolution.ContainsKey(path))
            {
                childsResolution.Remove(path);
            }
        }

        /// <summary>
        /// 获取目标节点调整后的坐标
        /// </summary>
        /// <param name="childPath">在配置中的子节点路径</param>
        /// <returns></returns>
        public Vector3 GetChildResolutionAnchoredPosition(string childPath)
        {
            // A missing entry yields zero rather than an error.
            CSGUIDeviceLayoutResolutionInfo info = default(CSGUIDeviceLayoutResolutionInfo);
            if (childsResolution != null && childsResolution.TryGetValue(childPath, out info))
            {
                return info.anchoredPosition;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// 获取目标节点调整后的尺寸
        /// </summary>
        /// <param name="childPath">在配置中的子节点路径</param>
        /// <returns></returns>
        public Vector2 GetChildResolutionSizeDelta(string childPath)
        {
            CSGUIDeviceLayoutResolutionInfo info = default(CSGUIDeviceLayoutResolutionInfo);
            if (childsResolution != null && childsResolution.TryGetValue(childPath, out info))
            {
                return info.sizeDelta;
            }
            return Vector2.zero;
        }

    }

    /// <summary>
    /// 窗口设备边界适配的数据包
    /// </summary>
    public class CSGUIDeviceLayout
    {
        /// <summary>
        /// 当前窗口设备适配配置分辨率
        /// </summary>
        public Dictionary<string, CSGUIDeviceLayoutResolution> resolutions = new Dictionary<string, CSGUIDeviceLayoutResolution>();


        public CSGUIDeviceLayout()
        {

        }

        public void SetDeviceLayoutResolution(string resolutionID, CSGUIDeviceLayoutResolution layoutResolution)
        {
            // Replaces any existing layout for the same ID.
            resolutions[resolutionID] = layoutResolution;
        }

        public void RemoveDeviceLayoutResolution(string resolutionID)
        {
            if (resolutions != null && resolutions.ContainsKey(resolutionID))
            {
                resolutions.Remove(resolutionID);
            }
        }

        /// <summary>
        /// 检测当前窗口配置是否为空
        /// </summary>
        /// <returns>为空则返回true</returns>
        public bool IsEmpty()
        {
            if (resolutions.Count <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据分辨率ID获取配置信息
        /// </summary>
        /// <param name="resolutionID"></param>
        public CSGUIDeviceLayoutResolution GetDeviceLayoutResolution(string resolutionID)
        {
            CSGUIDeviceLayoutResolution layoutResolution = null;
            // Yields null when the ID is absent; SetCurrentResolution uses this to skip windows
            // without a layout for the current resolution.
            resolutions.TryGetValue(resolutionID, out layoutResolution);
            return layoutResolution;
        }
    }

    /// <summary>
    /// Layout values for one RectTransform. Because this is a struct, values read from the
    /// dictionaries are copies.
    /// </summary>
    public struct CSGUIDeviceLayoutResolutionInfo
    {
        public bool isDislodgeAction;     // 是否是脱离动作检查（有动效或者执行路径动作的界面）

        public Vector2 anchorMin;         // 锚点位置最小
        public Vector2 anchorMax;         // 锚点位置最大
        public Vector2 anchoredPosition;  // 设置绝对位置
        public Vector2 sizeDelta;         // 尺寸大小
        public Vector2 pivot;             // 设置轴心
        public Vector3 localScale;        // 设置缩放比例

        /// <summary>
        /// Multiplied by s_currentLandscapeFactor. A negative product means no notch offset is
        /// applied.
        /// </summary>
        public int direction;             // 朝向
        /// <summary>
        /// Added to anchoredPosition after being scaled by the clamped direction product.
        /// </summary>
        public Vector2 offsetForBang;     // 位置偏移
    }
}
