/*
 * Builds single components on bare GameObjects, as a scene would, and steps a fresh World to check
 * dragging, chat channel selection and the chat app id warning. Each test wires only the
 * references it needs and reads results after a step.
 */
using Photon.Chat.Demo;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Parts that no scene of the game holds, built as a scene would.</summary>
public class PartTests
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own World, installed as the
    /// current one.
    /// </summary>
    readonly World world = World.Current = new World();

    static T Make<T>(string name, GameObject parent = null) where T : Component
    {
        var gameObject = new GameObject(name);
        // Passing false keeps the local layout rather than the world position.
        if (parent != null) gameObject.transform.SetParent(parent.transform, false);
        return gameObject.AddComponent<T>();
    }

    [Fact]
    public void DraggedImageFollowsThePointer()
    {
        var canvas = Make<Canvas>("Canvas");
        var image = Make<ImageController>("Image", canvas.gameObject);
        image.transform.anchoredPosition = new Vector2(10, 20);
        // The image follows the pointer's offset from where the drag began: (10,20) + (80−50,
        // 30−50) = (40,0), then (10,20) + (90−50, 40−50) = (50,10).
        world.Step();
        image.OnBeginDrag(new PointerEventData { position = new Vector2(50, 50) });
        image.OnDrag(new PointerEventData { position = new Vector2(80, 30) });
        world.Step();
        Assert.Equal((40f, 0f), (image.transform.anchoredPosition.x, image.transform.anchoredPosition.y));
        image.OnDrag(new PointerEventData { position = new Vector2(90, 40) });
        world.Step();
        Assert.Equal((50f, 10f), (image.transform.anchoredPosition.x, image.transform.anchoredPosition.y));
    }

    [Fact]
    public void ChannelSelectorLabelsItselfAndShowsItsChannel()
    {
        var chat = Make<ChatGui>("ChatGui");
        chat.CurrentChannelText = Make<Text>("Channel", chat.gameObject);
        var selector = Make<ChannelSelector>("ChannelButton");
        var label = Make<Text>("Label", selector.gameObject);
        // The selector writes its channel name into its child Text. No ChatGui reference is given
        // here, yet clicking the selector sets the chat's current channel text.
        selector.SetChannel("Region");
        Assert.Equal("Region", label.text);
        world.Click(0, selector.gameObject);
        world.Step();
        Assert.Equal("Region", chat.CurrentChannelText.text);
    }

    [Fact]
    public void AppIdWarningOnlyWithoutAChatAppId()
    {
        var checker = Make<ChatAppIdCheckerUI>("Checker");
        checker.Description = Make<Text>("Description", checker.gameObject);
        world.Step();
        Assert.Contains("WARNING", checker.Description.text);
        PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat = "chat-app-id";
        world.Step();
        // The id is cleared before the assert because the server settings are shared across tests.
        // The text checked was already set during the step.
        PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat = "";
        Assert.Equal("", checker.Description.text);
    }
}
