/*
 * Helper component added by UpdateScript and reachable through a static Instance, which is set in
 * Awake and cleared on destroy. It closes the startup loading UI and links a Lua window's child
 * controls to the LoadingScript fields.
 */
using UnityEngine;
using GameDLL;

public class UpdateScriptUtils : MonoBehaviour
{
    /// <summary>
    /// 所有单例的静态实例。
    /// </summary>
    public static UpdateScriptUtils Instance;

    public void Awake()
    {
        Instance = this;     
    }

    protected void OnDestroy()
    {
        Instance = null;
    }

    public void CloseUILoading()
    {
        UIApplicationStartup.Instance.CloseUI();
    }

    //绑定ui资源给到loadingscript
    public void BindUILoading(Lua.CSGUIWindowLua window)
    {
        // Needs UpdateScript.Instance to carry a LoadingScript. Entries 0, 1 and 5 of
        // ChildTransformArray are taken as the status text, the progress slider and the
        // progress-value text.
        LoadingScript loadingScript = GameDLL.UpdateScript.Instance.GetComponent<LoadingScript>();
        loadingScript.m_LoadingText = window.ChildTransformArray[0].GetComponent<UnityEngine.UI.Text>();
        loadingScript.m_LoadingProgress = window.ChildTransformArray[1].GetComponent<UnityEngine.UI.Slider>();
        loadingScript.m_ProgressValueText = window.ChildTransformArray[5].GetComponent<UnityEngine.UI.Text>();
    }
}
