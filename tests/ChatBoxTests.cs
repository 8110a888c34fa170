/*
 * Builds a chat-message widget by hand and checks what it shows, how it lays itself out and what
 * it sends to Lua. The test first writes two bundles into the installed game and reloads them: one
 * with channel 1's colours and icon name, one with icons. It then sets a local player avatar and
 * wires each widget field to a child component while the root is inactive. Two messages are fed
 * in, and the test checks text, colours, sprites, VIP and flag state, sizes after DOLayout, the
 * Lua call log from clicks and voice playback, and the message's reference count before and after
 * Cleanup.
 */
using System.Collections.Generic;
using System.IO;
using CSGUI;
using Framework;
using Helpers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChatBoxTests
{
    /// <summary>
    /// Creates a named child under parent, keeping local coordinates (worldPositionStays false),
    /// and returns the new component so it can be assigned to a widget field.
    /// </summary>
    static T Add<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    [Fact]
    public void ChatBoxShowsAMessageLaysItOutAndReachesLua()
    {
        string writable = TestGame.BootInstalled();
        // Channel 1 sets only r and a for the name colour and only g and a for the text colour;
        // the assertions expect the missing components to read as 0, giving red (1,0,0,1) and
        // green (0,1,0,1).
        File.WriteAllBytes(Path.Combine(TestGame.BundleFolder(writable), "config"), TestServer.Bundle("ChatSettings.json",
            "{\"channel_settings\": {\"1\": {\"fullstyle_namecolor\": {\"r\": 1, \"a\": 1}, \"fullstyle_textcolor\": {\"g\": 1, \"a\": 1}, \"icon\": \"chan_world\"}}}"));
        // Empty entries named as the widget is expected to look them up: the role icon for Job 3,
        // the channel's icon and a flag icon.
        File.WriteAllBytes(Path.Combine(TestGame.BundleFolder(writable), "icon"), TestServer.Bundle("icon_role_3.png", "", "chan_world.png", "", "icon_flag_0_1.png", ""));
        ResourceHelper.ReLoadConfigBundle();

        // The expected voice call carries this local id 77, not the sender's actorID 9.
        var player = new GameObject("Player").AddComponent<GameLogic.Creature>();
        player.attribute.id = 77;
        player.attribute.serverid = 1;
        GameState.PlayerAvatarControl.PlayerAvatar = player;

        var go = new GameObject("ChatBox");
        // Kept inactive so that the components added below are not activated until every widget
        // field has been assigned.
        go.SetActive(false);
        go.AddComponent<Image>();
        var box = go.AddComponent<CSGUIChatBox>();
        ((RectTransform)go.transform).sizeDelta = new Vector2(400, 60);
        box.LvText = Add<Text>(go, "Lv");
        box.NameText = Add<Text>(go, "Name");
        box.ChatField = Add<LinkImageText>(go, "Chat");
        box.ChatField.rectTransform.sizeDelta = new Vector2(300, 20);
        box.ChannelIcon = Add<CSGUIImage>(go, "Channel");
        box.HeadIcon = Add<CSGUIImage>(go, "Head");
        box.HeadIcon.gameObject.AddComponent<CSGUIClickHandler>();
        box.ChatBG = Add<Image>(go, "BG");
        box.ChatBG.rectTransform.sizeDelta = new Vector2(320, 40);
        box.FlagIcons = new List<CSGUIImage> { Add<CSGUIImage>(go, "F0"), Add<CSGUIImage>(go, "F1") };
        box.FlagIconRoot = Add<Image>(go, "Flags").rectTransform;
        box.Voice = Add<Image>(go, "Voice").gameObject;
        ((RectTransform)box.Voice.transform).sizeDelta = new Vector2(100, 30);
        box.VoiceLength = Add<Text>(go, "VoiceLength").gameObject;
        box.VipIcons = new List<Sprite> { Sprite.Create(null, new Rect(), Vector2.zero), Sprite.Create(null, new Rect(), Vector2.zero), Sprite.Create(null, new Rect(), Vector2.zero) };
        box.VIP = Add<Image>(go, "VIP").gameObject;
        box.VipLevel = Add<Text>(go, "VipLevel");
        box.VipZhuanShi = Add<Image>(go, "Diamond");
        // No widget field points at this text, so the widget has to reach it through the child
        // named top; the test expects it shown for this sender.
        var top = new GameObject("top");
        top.transform.SetParent(go.transform, false);
        var serverName = Add<Text>(top, "serverName");
        go.SetActive(true);

        var data = new ChatStruct
        {
            msg = "hi <v_o_i_c_e len=5 id=rec.amr/>there",
            channelID = 1,
            actorInfo = new ChatActorInfo { actorID = 9, actorName = "Bob", Job = 3, actorlevel = 12, serverID = 2, vipinfo = new List<byte> { 2, 4, 0, 1 } }
        };
        // an earlier message without a second flag hides its icon; the next one shows it again
        box.SetMessageData(new ChatStruct { msg = "", channelID = 1, actorInfo = new ChatActorInfo { vipinfo = new List<byte> { 2, 4, 0, 0 } } });
        Assert.False(box.FlagIcons[1].enabled);
        box.SetMessageData(data);
        Assert.True(box.FlagIcons[1].enabled);
        Assert.Equal("icon_flag_0_1", box.FlagIcons[1].sprite.name);
        // SetMessageData holds one reference on the message, and Cleanup is expected to bring it
        // back to 0.
        Assert.Equal(1, data.refCount);
        Assert.Equal("Bob", box.NameText.text);
        Assert.Equal(new Color(1, 0, 0, 1), box.NameText.color);
        Assert.Equal(new Color(0, 1, 0, 1), box.ChatField.color);
        Assert.Equal("12", box.LvText.text);
        // The voice tag is cut out of the shown text; its len=5 becomes "5''" and its id rec.amr
        // goes to the voice call.
        Assert.Equal("hi there", box.text);
        Assert.Equal("5''", box.VoiceLength.GetComponent<Text>().text);
        Assert.Equal("icon_role_3", box.HeadIcon.sprite.name);
        Assert.Equal("chan_world", box.ChannelIcon.sprite.name);
        Assert.True(box.VIP.activeSelf);
        Assert.Equal("4", box.VipLevel.text);
        Assert.Same(box.VipIcons[1], box.VipZhuanShi.overrideSprite);
        Assert.True(serverName.gameObject.activeSelf);
        Assert.Equal(4 + box.NameText.preferredWidth, box.FlagIconRoot.anchoredPosition.x);

        // Layout is a separate call: it shows the voice bar, sets the background width to 250 and
        // makes the root 97 high (60 + 2 + 35), with its width still 400.
        box.DOLayout();
        Assert.True(box.Voice.activeSelf);
        Assert.Equal(250, box.ChatBG.rectTransform.sizeDelta.x);
        Assert.Equal(new Vector2(400, 60 + 2 + 35), ((RectTransform)go.transform).sizeDelta);

        box.HeadIcon.GetComponent<CSGUIClickHandler>().OnPointerClick(null);
        box.PlayVoice();
        var chatWin = new GameObject("ChatWin");
        chatWin.AddComponent<Lua.CSGUIWindowLua>();
        chatWin.AddComponent<GameLogic.GUI.ChatWindow>();
        box.OnOpenClick();
        // The log starts with the entry recorded at boot, then has one entry per action in call
        // order; the open entry joins the sender's id, name, job and level with dashes, followed
        // by server id 2.
        Assert.Equal("main true;click Bob;voice rec.amr 77;open 9-Bob-3-12 2 true", TestGame.LuaCalls());

        box.Cleanup();
        Assert.Equal(0, data.refCount);
        // The avatar is global, so it is cleared for later tests.
        GameState.PlayerAvatarControl.PlayerAvatar = null;
    }
}
