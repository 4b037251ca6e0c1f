// The start: the chat box the player prefab holds (ChatBehaviour's canvas, texts and input field), its input field's end-edit calling Send as the prefab's event does.
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    static void BuildChat(ChatBehaviour chat)
    {
        var canvas = Go("ChatCanvas", chat.transform, true);
        canvas.AddComponent<Canvas>();
        Set(chat, "_chatCanvasObject", canvas);
        var chatbox = Child<CanvasGroup>(canvas.transform, "Chatbox");
        Set(chat, "_chatboxTextGroup", chatbox);
        Set(chat, "_chatText", Child<Text>(chatbox.transform, "ChatText"));
        Set(chat, "_chatTextGroups", Children<CanvasGroup>(chatbox.transform, "ChatTextGroup", 2));
        var feed = Child<CanvasGroup>(canvas.transform, "GameLogicFeed");
        Set(chat, "_gameLogicGroup", feed);
        Set(chat, "_gameMessageText", Child<Text>(feed.transform, "GameLogicText"));
        var input = Child<InputField>(canvas.transform, "ChatInput");
        Set(chat, "_chatInput", input);
        Set(chat, "inputPlaceHolderText", Child<Text>(input.transform, "Placeholder"));
        input.onEndEdit.AddListener(chat.Send);
    }
}
