/*
 * Forwards chat events to the Lua functions ChatInterface.OnActorClickEvent and
 * ChatInterface.PlayVoice through LuaManager.Singleton. Both methods do nothing while no Lua
 * manager exists.
 */
using Lua;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// 聊天界面的事件交给 Lua 的 ChatInterface 处理。
    /// </summary>
    public class ChatInterface : MonoBehaviour
    {
        public static ChatInterface Instance { get; private set; }

        void Awake()
        {
            // Instance refers to whichever component woke most recently.
            Instance = this;
        }

        public static void OnActorClickEvent(ChatStruct data)
        {
            // Before the Lua manager exists, the click is dropped without any message.
            if (LuaManager.Singleton != null)
            {
                LuaManager.Singleton.CallFunction("ChatInterface.OnActorClickEvent", data);
            }
        }

        public void PlayVoice(string name, int id)
        {
            if (LuaManager.Singleton != null)
            {
                LuaManager.Singleton.CallFunction("ChatInterface.PlayVoice", name, id);
            }
        }
    }
}
