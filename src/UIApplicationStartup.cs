/*
 * Keeps a static handle to this loading screen, shows the window component from the same
 * GameObject on Awake, clears the handle on destroy, and closes the window through CloseUI.
 */
using UnityEngine;
using UnityEngine.UI;
using Lua;

public class UIApplicationStartup : MonoBehaviour
{
    public static UIApplicationStartup Instance;

    [SerializeField]
    private CSGUIWindowLua m_applicationLoading;

    void Awake()
    {
        Instance = this;
        m_applicationLoading = GetComponent<CSGUIWindowLua>();
        m_applicationLoading.Show();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void CloseUI()
    {
        m_applicationLoading.Close();
    }
}
