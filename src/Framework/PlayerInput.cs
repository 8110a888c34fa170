/*
 * A MonoBehaviour whose only member is a static forwarder, so it can be called without an
 * instance. Events are dropped while LuaManager.Singleton is null.
 */
using Lua;
using UnityEngine;

namespace Framework
{
    public class PlayerInput : MonoBehaviour
    {
        // 区域触发事件交给 Lua 的 PlayerInput.OnAreaEvent
        public static void OnAreaEvent(int type, int eventID, int index)
        {
            if (LuaManager.Singleton != null)
            {
                LuaManager.Singleton.CallFunction("PlayerInput.OnAreaEvent", type, eventID, index);
            }
        }
    }
}
