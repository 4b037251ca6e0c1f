// Issue 15: chat, game messages, server messages and the server console, as players and a server's operator meet them.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each test presses and types keys, runs the game for a set time, then checks the chat box text,
/// the over-head text mesh and the log lines.
/// </summary>
public class ChatTests : GameTest
{
    /// <summary>Return focuses the chat field, the message is typed, Return sends it.</summary>
    static void Say(ChatBehaviour chat, string message)
    {
        // The short run between press and release lets a frame see Return held down; the message
        // is sent the same way after typing.
        Input.Press(KeyCode.Return); Host.Run(0.02f); Input.Release(KeyCode.Return);
        // Typing waits until the chat field reports focus, for up to 1 s; keys typed before that
        // would not reach the field.
        Host.RunUntil(() => chat._focusedInChat, 1f);
        Input.TypeString(message); Host.Run(0.02f);
        Input.Press(KeyCode.Return); Host.Run(0.02f); Input.Release(KeyCode.Return);
        Host.Run(0.1f);
    }

    static string ChatBox(ChatBehaviour chat) => Host.Get<Text>(chat, "_chatText").text;

    [Fact]
    public void TypedMessage_ShownInChatOverHeadAndServerLog()
    {
        var chat = Play.StartHost(Play.CreateCharacter("Nibbs", 0)).GetComponent<ChatBehaviour>();
        Say(chat, "hello all");

        // The chat box line starts on a new line and shows the sender's name plain and the message
        // wrapped in yellow.
        Assert.EndsWith("\nNibbs: <color=yellow>hello all</color>", ChatBox(chat));
        Assert.Contains(Log, l => l.EndsWith("] Nibbs: hello all"));
        var overHead = Host.Get<TextMesh>(chat, "_chatTm");
        Assert.Contains("hello all", overHead.text);
        // After 3.6 s the over-head text must have been cleared to empty.
        Host.Run(3.6f);
        Assert.Equal("", overHead.text);
    }

    [Fact]
    public void MessageWithAngleBracket_Dropped()
    {
        var chat = Play.StartHost(Play.CreateCharacter("Nibbs", 0)).GetComponent<ChatBehaviour>();
        string before = ChatBox(chat);
        Say(chat, "<b>loud</b>");

        // A message with '<' in it changes neither the chat box nor the log, yet the input field
        // is still emptied.
        Assert.Equal(before, ChatBox(chat));
        Assert.DoesNotContain(Log, l => l.Contains("loud"));
        Assert.Equal("", Host.Get<InputField>(chat, "_chatInput").text);
    }

    [Fact]
    public void HostServerMessage_ReachesChatAfterWelcome_NotBeforeThePlayerExists()
    {
        int slot = Play.CreateCharacter("Nibbs", 0);
        var mmm = MainMenuManager._current;
        mmm.Set_HostMode(1);
        mmm.Set_MenuCondition(1);
        Play.SlotEntries()[slot].Select_CharacterData();
        mmm.GetComponent<CharacterSelectManager>().Select_CharacterFile();
        Host.Run(0.1f);
        // Sent before the main player reaches In_Game, so the assertions below expect it in the
        // log but not among the chat messages.
        HostConsole._current.Init_ServerMessage("too early");   // the server is up, no player yet
        // If RunUntil returns false, chat is null and Assert.NotNull fails, rather than a null
        // reference being thrown.
        var chat = Host.RunUntil(() => Player._mainPlayer && Player._mainPlayer._currentGameCondition == GameCondition.In_Game)
            ? Player._mainPlayer.GetComponent<ChatBehaviour>() : null;

        Assert.NotNull(chat);
        Assert.Equal(new[] { $"<b>Welcome to ATLYSS. (version: {Application.version})</b>",
            "<color=yellow><b>[SERVER]</b>: Nibbs connected to the server.</color>" }, chat._chatMessages);
        Assert.Contains(Log, l => l.EndsWith("[SERVER]: too early"));
    }
}
