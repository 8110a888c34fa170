/*
 * Instantiates a Lua window prefab under one canvas of the GUI_ROOT object, makes sure it carries
 * a CSGUIWindowLua, and applies device resolution fitting keyed by the bundle name.
 */
using CSGUI;
using UnityEngine;

namespace Lua
{
    public static class UIManager
    {
        public static bool supportToastLog = false;

        public static CSGUIWindowLua CreateWindow(GameObject prefab, int canvasIndex, string abname)
        {
            // A null prefab logs an error, shows it as a 3-second toast when supportToastLog is
            // on, and returns null, which callers must handle.
            if (prefab == null)
            {
                string error = "UIManager.CreateWindow: no prefab for " + abname;
                Debug.LogError(error);
                if (supportToastLog)
                {
                    CSGUIManager.Instance.ShowToast(error, 3f);
                }
                return null;
            }
            // canvasIndex picks a direct child of GUI_ROOT by position, e.g. 0 is its first child.
            Transform canvas = GameObject.Find("GUI_ROOT").transform.GetChild(canvasIndex);
            GameObject go = Object.Instantiate(prefab, canvas);
            CSGUIWindowLua window = go.GetComponent<CSGUIWindowLua>();
            if (window == null)
            {
                window = go.AddComponent<CSGUIWindowLua>();
            }
            CSGUIDeviceAutoFit.ApplyResolution(abname, go);
            return window;
        }
    }
}
