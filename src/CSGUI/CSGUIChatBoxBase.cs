/*
 * Base for chat rows. It holds the shared text references, captures the row's default size in
 * Awake, and keeps a reference count on the displayed ChatStruct. SetMessageData retains the data,
 * and Cleanup and OnDestroy release it. Subclasses override SetMessageData and DOLayout.
 */
using Lua;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using Framework;
using System.Text.RegularExpressions;

namespace CSGUI
{
    public class CSGUIChatBoxBase : MonoBehaviour
    {
        [AdvancedInspector.Group("用户设置"), NoToLua]
        public Text LvText;

        [AdvancedInspector.Group("用户设置"), NoToLua]
        public Text NameText;

        [AdvancedInspector.Group("用户设置"), NoToLua]
        public LinkImageText ChatField;

        internal int PrefabIndex;

        // 聊天框的固定高度  以处理最初的逻辑
        [AdvancedInspector.Group("用户设置"), NoToLua]
        public float ChatFixedHeight = 32.0f;

        // 聊天框的高度补偿
        [AdvancedInspector.Group("用户设置"), NoToLua]
        public float ChatBoxHeightOffset = 32.0f;

        [AdvancedInspector.Group("ungroup"), NoToLua]
        internal RectTransform ChatBoxRectTransform;

        protected RectTransform ChatFieldRectTransform;
        protected Vector2 DefaultChatBoxSize;

        [AdvancedInspector.Group("ungroup"), NoToLua]
        public ChatStruct MessageData;

        public virtual string text
        {
            get
            {
                return ChatField.text;
            }
            set
            {
                ChatField.text = value;
            }
        }
        /// <summary>
        /// Group 1 captures the digit length and group 2 the id. The unescaped .? allows one
        /// optional character of any kind between the id's two word runs.
        /// </summary>
        public static string VoiceRegex = "<v_o_i_c_e\\s*len=(\\d+)\\s*id=(\\w*.?\\w*)\\s*/>";

        protected virtual void Awake()
        {
            ChatBoxRectTransform = this.GetComponent<RectTransform>();
            ChatFieldRectTransform = ChatField.GetComponent<RectTransform>();

            DefaultChatBoxSize = ChatBoxRectTransform.sizeDelta;
        }

        [NoToLua]
        public virtual void SetMessageData(ChatStruct data)
        {
            // Each call retains the new data without releasing an earlier one; Cleanup releases it
            // and sets the field to null.
            this.MessageData = data;
            this.MessageData.Retain();
        }

        public void Cleanup()
        {
            if (MessageData != null)
            {
                MessageData.Release();
            }
            MessageData = null;
        }

        protected void OnDestroy()
        {            
            // After Cleanup the field is null, so data released there is not released again here.
            if (MessageData != null)
            {
                MessageData.Release();
            }

        }

        public virtual void DOLayout()
        {

        }
    }


}
