/*
 * In Awake, registers the most recently awakened ChatWindow as Instance and caches the
 * CSGUIWindowLua on the same object.
 */
using Lua;
using UnityEngine;

namespace GameLogic.GUI
{
    public class ChatWindow : MonoBehaviour
    {
        public static ChatWindow Instance { get; private set; }
        public CSGUIWindowLua winlua;

        void Awake()
        {
            Instance = this;
            winlua = GetComponent<CSGUIWindowLua>();
        }
    }
}
