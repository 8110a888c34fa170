/*
 * Shows or hides the window by toggling its GameObject, and forwards calls to the Lua table named
 * after the object.
 */
using UnityEngine;

namespace Lua
{
    /// <summary>
    /// Lua 窗口：与窗口同名的 Lua table 处理它的逻辑。
    /// </summary>
    public class CSGUIWindowLua : MonoBehaviour
    {
        public Transform[] ChildTransformArray;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void Call<T1, T2, T3>(string funcName, T1 arg1, T2 arg2, T3 arg3)
        {
            if (LuaManager.Singleton != null)
            {
                // Instantiated prefabs get a (Clone) suffix, so ChatWindow(Clone) maps to table
                // ChatWindow. Nothing happens when no LuaManager exists.
                LuaManager.Singleton.CallTableFunction(name.Replace("(Clone)", ""), funcName, arg1, arg2, arg3);
            }
        }
    }
}
