/*
 * Fills one chat row from a ChatStruct and sizes its bubble to fit the text. SetMessageData strips
 * any voice tag from the message. When the channel has settings, it writes the name, server tag,
 * level, colors, head and channel icons, VIP badge and flag icons, and places the flag row beside
 * the name; otherwise it shows only the name and text. DOLayout then measures the chat text and
 * grows the background and the row, adding room for the voice bar when a voice tag was found.
 * OnOpenClick and PlayVoice read back the stored data and voice match.
 */
using Lua;
using LuaInterface;
using Framework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace CSGUI
{
    public class CSGUIChatBox : CSGUIChatBoxBase
    {
        [AdvancedInspector.Group("用户设置"), NoToLua]
        public CSGUIImage ChannelIcon;
        [AdvancedInspector.Group("用户设置"), NoToLua]
        public CSGUIImage HeadIcon;
        /// <summary>
        /// Bubble background; its size at Awake is the baseline that DOLayout grows from.
        /// </summary>
        public Image ChatBG;

        [AdvancedInspector.Group("用户设置"), NoToLua]
        public List<CSGUIImage> FlagIcons;

        [AdvancedInspector.Group("用户设置"), NoToLua]
        public RectTransform FlagIconRoot;

        [AdvancedInspector.Group("用户设置"), NoToLua]
        public GameObject Voice;
        private RectTransform _voiceT;
        [AdvancedInspector.Group("用户设置"), NoToLua]
        public GameObject VoiceLength;
        /// <summary>
        /// When false, the row is mirrored: the chat text and flag row are laid out leftward from
        /// fixed origins.
        /// </summary>
        [AdvancedInspector.Group("用户设置"), NoToLua]
        public bool LeftToRight = true;

        /// <summary>
        /// These four gaps are added around the measured text to size ChatBG in DOLayout.
        /// </summary>
        [NoToLua]
        public float ChatBG_GapTop = 4.0f;

        [NoToLua]
        public float ChatBG_GapLeft = 10.0f;

        [NoToLua]
        public float ChatBG_GapBottom = 4.0f;

        [NoToLua]
        public float ChatBG_GapRight = 8.0f;

        /// <summary>
        /// Chat text position captured at Awake; DOLayout restores it first so repeated layouts do
        /// not pile up voice offsets.
        /// </summary>
        private Vector2 _chatFieldCtp;

        [AdvancedInspector.Group("用户设置"), NoToLua]
        public List<Sprite> VipIcons;
        [AdvancedInspector.Group("用户设置"), NoToLua]
        public GameObject VIP;
        [AdvancedInspector.Group("用户设置"), NoToLua]
        public Text VipLevel;
        [AdvancedInspector.Group("用户设置"), NoToLua]
        public Image VipZhuanShi;        
        

        // 玩家的名字图标间隔
        public float Name_VIPIcon_Gap = 4.0f;

        /// <summary>
        /// Stays null when no top/serverName child exists, and the server tag is then skipped.
        /// </summary>
        private Text serverName;

        public override string text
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

        protected override void Awake()
        {
            // Must run first, because it sets ChatFieldRectTransform and ChatBoxRectTransform,
            // which the steps below read.
            base.Awake();

            ChatBGRectTransform = ChatBG.GetComponent<RectTransform>();
            DefaultChatBGRectTransformSize = ChatBGRectTransform.sizeDelta;
            // Overwrites the inspector value of ChatFixedHeight with the background's authored
            // height.
            ChatFixedHeight = ChatBGRectTransform.sizeDelta.y;


            NameTextRectTransform = NameText.GetComponent<RectTransform>();

            if (!LeftToRight)
            {
                // Anchored x plus width is stored as a fixed origin, and DOLayout subtracts the
                // text width from it. For example, x 100 and width 300 give 400, so a 250-wide
                // text is placed at 150.
                ChatFieldRectTransformOriginX = ChatFieldRectTransform.anchoredPosition.x + ChatFieldRectTransform.sizeDelta.x;
            }


            // The click handler is optional; without one, the head icon gets no click listener
            // here.
            CSGUIClickHandler ch = HeadIcon.GetComponent<CSGUIClickHandler>();

            if (ch != null)
            {
                ch.OnClickEvent.AddListener(OnHeadIconClicked);
            }

            _voiceT = Voice.GetComponent<RectTransform>();
            _chatFieldCtp = ChatFieldRectTransform.anchoredPosition;
            _voiceLengthT = VoiceLength.GetComponent<Text>();

            var obj = transform.Find("top/serverName");
            if (null != obj)
            {
                serverName = obj.GetComponent<Text>();
            }
        }

        protected RectTransform ChatBGRectTransform;
        protected bool Respawned = false;
        protected Vector2 DefaultChatBGRectTransformSize;
        protected RectTransform NameTextRectTransform;
        protected float ChatFieldRectTransformOriginX;


        // 1. 玩家头像 点击事件
        protected virtual void OnHeadIconClicked()
        {
            ChatInterface.OnActorClickEvent(MessageData);
        }

        protected ChatStruct mChatData;
        [AdvancedInspector.Group("用户设置")]
        public GameObject ActorIdText;

        [NoToLua]
        public override void SetMessageData(ChatStruct data)
        {
            // The voice tag is removed from the shown text, and its length is displayed with a ''
            // suffix. For example, "hi<v_o_i_c_e len=5 id=a.b/>" shows "hi" and 5'', and keeps a.b
            // in group 2 of _voiceMatch for PlayVoice.
            string chatContent = data.msg;
            if (Regex.IsMatch(data.msg, CSGUIChatBoxBase.VoiceRegex))
            {
                _hasVoice = true;
                _voiceMatch = Regex.Match(data.msg, CSGUIChatBoxBase.VoiceRegex);
                chatContent = chatContent.Replace(_voiceMatch.Groups[0].Value, string.Empty);
                _voiceLengthT.text = string.Format("{0}''", _voiceMatch.Groups[1].Value);
            }
            else
            {
                _hasVoice = false;
            }

            // _data and the base's MessageData end up as the same object, which the base retains.
            _data = data;
            base.SetMessageData(data);

            ChatSettings cfg = ChatSettings.GetChatSettings();
            ChatSettings.Chat_requirement cr = null;
            ChatActorInfo actorInfo = data.actorInfo;
            // Only channels found in the settings get the full layout; any other channel falls
            // through to plain name plus text.
            if (cfg.channel_settings.TryGetValue(data.channelID, out cr))
            {
                NameText.text = actorInfo.actorName;
                NameText.color = cr.fullstyle_namecolor;

                if (null != serverName)
                {
                    serverName.text = string.Format("<color=yellow>s{0}</color>", data.actorInfo.serverID);
                    // The server tag shows only for senders whose server id differs from the local
                    // player's.
                    if (data.actorInfo.serverID != GameState.PlayerAvatarControl.PlayerAvatar.attribute.serverid)
                    {
                        serverName.gameObject.SetActive(true);
                    }
                    else
                    {
                        serverName.gameObject.SetActive(false);
                    }
                }

                LvText.text = string.Format("{0}", actorInfo.actorlevel);
                ChatField.color = cr.fullstyle_textcolor;
                HeadIcon.SetIcon(string.Format("icon_role_{0}", actorInfo.Job));

                // 喇叭消息
                string channelIconName = cr.icon;
                if (data.actorInfo.IsGuangBo)
                {
                    chatContent = "<color=#f00f19>" + chatContent + "</color>";
                    channelIconName = "emot_imge_7";
                }

                this.text = chatContent;

                // For channel 4, ChannelIcon is not set here.
                if (data.channelID != 4)
                {
                    ChannelIcon.SetIcon(channelIconName);
                }              

                if (ActorIdText != null)
                {
                    Text aID = ActorIdText.GetComponent<Text>();
                    aID.text = data.actorInfo.actorName;
                }

                if (VIP != null)
                {
                    // vipinfo[1] is written to VipLevel, and a value of 0 hides the VIP object
                    // instead.
                    if (data.actorInfo.vipinfo[1] == 0)
                    {
                        VIP.gameObject.SetActive(false);
                    }
                    else
                    {
                        VIP.gameObject.SetActive(true);
                        VipLevel.text = data.actorInfo.vipinfo[1].ToString();
                    }
                    byte b = data.actorInfo.vipinfo[0];
                    VipZhuanShi.gameObject.SetActive(true);
                    // The byte is promoted to int before shifting, so b << 5 >> 7 equals b >> 2
                    // and b << 6 >> 7 equals b >> 1. A b of 4 or more picks VipIcons[2], 2 or 3
                    // picks VipIcons[1], 1 picks VipIcons[0], and 0 hides the badge, so VipIcons
                    // needs at least three entries.
                    if (Convert.ToBoolean(b << 5 >> 7))
                    {
                        VipZhuanShi.overrideSprite = VipIcons[2];
                    }
                    else if (Convert.ToBoolean(b << 6 >> 7))
                    {
                        VipZhuanShi.overrideSprite = VipIcons[1];
                    }
                    else if (Convert.ToBoolean(b << 7 >> 7))
                    {
                        VipZhuanShi.overrideSprite = VipIcons[0];
                    }
                    else
                    {
                        VipZhuanShi.gameObject.SetActive(false);
                    }
                }
 
                // vipinfo is read in pairs, and each pair whose second byte is positive fills the
                // next flag icon, named from both bytes, until FlagIcons runs out. For example, 2,
                // 3, 5, 0 yields only icon_flag_2_3. The loop reads vipinfo[i + 1], so it needs an
                // even count.
                int validIndex = 0;
                for (int i = 0; i < actorInfo.vipinfo.Count; i += 2)
                {
                    if (validIndex >= FlagIcons.Count)
                        break;

                    byte b = actorInfo.vipinfo[i];
                    byte e = actorInfo.vipinfo[i + 1];
                    if (e > 0)
                    {
                        FlagIcons[validIndex].SetIcon(string.Format("icon_flag_{0}_{1}", b, e));
                        FlagIcons[validIndex].GetComponent<Image>().enabled = true;
                        validIndex++;
                    }
                }

                // Icons beyond the used ones are disabled so flags set by an earlier message on
                // this row do not stay visible.
                for (int i = validIndex; i < FlagIcons.Count; i++)
                {
                    FlagIcons[i].GetComponent<Image>().enabled = false;
                }

                Vector2 nameTextAnchoredPos = NameTextRectTransform.anchoredPosition;
                Vector2 flagIconRootAnchoredPos = FlagIconRoot.anchoredPosition;
                // The flag row starts one gap past the name's preferred width, to the right or,
                // when mirrored, to the left. For example, a name at x 20 that is 60 wide, with a
                // gap of 4, puts the row at 84, or at -44 when mirrored.
                if (LeftToRight)
                {
                    flagIconRootAnchoredPos.x = nameTextAnchoredPos.x + Name_VIPIcon_Gap + NameText.preferredWidth;
                }
                else
                {
                    flagIconRootAnchoredPos.x = nameTextAnchoredPos.x - Name_VIPIcon_Gap - NameText.preferredWidth;
                }

                FlagIconRoot.anchoredPosition = flagIconRootAnchoredPos;

                // Hidden here; DOLayout shows it again when the message had a voice tag.
                Voice.SetActive(false);
            }
            else
            {
                // Without channel settings only the text is set, and the name, icons and voice
                // object keep their previous state.
                text = actorInfo.actorName + chatContent;
            }

        }

        private ChatStruct _data;
        public override void DOLayout()  // 聊天框
        {
            // The text's preferred size plus fixed padding of 15 and 20, with the width capped at
            // the chat field's width; the height has no cap.
            Vector2 preferredSize = new Vector2(ChatField.preferredWidth + 15, ChatField.preferredHeight + 20);

            if (preferredSize.x > ChatFieldRectTransform.sizeDelta.x)
            {
                preferredSize.x = ChatFieldRectTransform.sizeDelta.x;
            }

            //显示聊天文本
            ChatFieldRectTransform.anchoredPosition = _chatFieldCtp;
            // Mirrored rows keep the stored origin fixed and shift the field left by the text
            // width.
            if (!LeftToRight)
            {
                Vector2 cfPos = ChatFieldRectTransform.anchoredPosition;
                cfPos.x = ChatFieldRectTransformOriginX - preferredSize.x;

                ChatFieldRectTransform.anchoredPosition = cfPos;
            }


            // 1 + 2. 聊天文本+背景的适配
            {
                float preferredBGSizeX = preferredSize.x + ChatBG_GapLeft + ChatBG_GapRight;
                float preferredBGSizeY = preferredSize.y + ChatBG_GapTop + ChatBG_GapBottom;
                preferredSize.x = preferredBGSizeX;
                preferredSize.y = preferredBGSizeY;

                // Only growth beyond the background's authored height enlarges the whole row;
                // shorter text restores the default row size. For example, an authored height of
                // 40 and a 64-high background add 24 to the row height.
                float deltaBGY = preferredBGSizeY - DefaultChatBGRectTransformSize.y;

                //聊天背景框变大
                if (deltaBGY > 0)
                {
                    float w = DefaultChatBoxSize.y + deltaBGY;
                    ChatBoxRectTransform.sizeDelta = new Vector2(DefaultChatBoxSize.x, w);
                }

                else
                {
                    ChatBoxRectTransform.sizeDelta = DefaultChatBoxSize;
                }
            }

            // The voice bar forces a width of at least 250 and pushes the text down by its height
            // plus 5, and the row grows by the same amount. In mirrored rows the voice bar and
            // text are positioned from the negative background width.
            if (_hasVoice)
            {
                Voice.SetActive(true);
                preferredSize.x = Math.Max(preferredSize.x, 250);
                float offset = _voiceT.sizeDelta.y + 5;
                preferredSize.y += offset;
                Vector2 cfPos = ChatFieldRectTransform.anchoredPosition;
                if (!LeftToRight)
                {
                    _voiceT.localPosition = new Vector3(-preferredSize.x + 20, _voiceT.localPosition.y, _voiceT.localPosition.z);
                    cfPos.x = -preferredSize.x - 82;
                }
                
                cfPos.y -= offset;
                ChatFieldRectTransform.anchoredPosition = cfPos;

                Vector2 chatBoxSize = ChatBoxRectTransform.sizeDelta;
                chatBoxSize.y += offset;
                ChatBoxRectTransform.sizeDelta = chatBoxSize;
            }

            // Applied last, so the size includes the gaps and any voice allowance.
            ChatBGRectTransform.sizeDelta = preferredSize;
        }

        public void OnOpenClick()
        {


            // Sender fields are joined with '-' in the order id, name, job, level. The string is
            // sent with the row's world position and server id to the chat window's Lua function
            // ExtenOpen2.
            string roledata = String.Format("{0}-{1}-{2}-{3}", _data.actorInfo.actorID, _data.actorInfo.actorName, _data.actorInfo.Job, _data.actorInfo.actorlevel);
            UnityEngine.Vector3 pos = this.transform.position;
            CSGUIWindowLua lua = GameLogic.GUI.ChatWindow.Instance.winlua;
            lua.Call<string, Vector3, int>("ExtenOpen2", roledata, pos, _data.actorInfo.serverID);

        }

        public void PlayVoice()
        {
            int id = GameState.PlayerAvatarControl.PlayerAvatar.attribute.id;
            // Group 2 of the voice regex holds the id, which is played together with the local
            // player's id.
            string name = _voiceMatch.Groups[2].Value;
            ChatInterface.Instance.PlayVoice(name, id);
        }


        private bool _hasVoice;
        private Match _voiceMatch;
        private Text _voiceLengthT;
    }
}
