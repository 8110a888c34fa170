/*
 * Lazily reads the ChatSettings table into one shared instance, which maps channel ids to name and
 * text colours and an icon.
 */
using System.Collections.Generic;
using ConfigData;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// 聊天频道设置，来自配置表 ChatSettings。
    /// </summary>
    public class ChatSettings
    {
        public class Chat_requirement
        {
            public Color fullstyle_namecolor;
            public Color fullstyle_textcolor;
            public string icon;
        }

        public Dictionary<int, Chat_requirement> channel_settings = new Dictionary<int, Chat_requirement>();

        static ChatSettings s_Settings;

        public static ChatSettings GetChatSettings()
        {
            if (s_Settings == null)
            {
                // A missing table yields empty settings, and those are cached too. The table is
                // therefore read at most once per run, even if it is registered later.
                s_Settings = RawDataConfig.Read<ChatSettings>("ChatSettings") ?? new ChatSettings();
            }
            return s_Settings;
        }
    }
}
