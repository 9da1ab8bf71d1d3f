// The start: does the part of Unity's editor and player. It loads the card data, builds the prefabs and the
// Title and Main scenes as their files would hold them (only the objects that the code looks up or binds, or
// that a player clicks), and runs the players, each in its own World, on one in-process Photon server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Keyed by the player number that starts each input line. The dictionary is sorted, so every
    /// frame steps the worlds in ascending player order.
    /// </summary>
    public readonly SortedDictionary<int, World> Players = new SortedDictionary<int, World>();
    /// <summary>The Main scene's Deck, as its file would hold it.</summary>
    public List<int> Deck;
    readonly TextWriter output;
    readonly CardDataBase cardDataBase;
    /// <summary>
    /// These prefabs are made while no world is current, so they get id 0 and belong to no World's
    /// Objects. Show never lists them, a click never reaches them, and Step never runs them.
    /// </summary>
    readonly GameObject networkObj, cardPrefab, enemyCardPrefab, enemySpellCardPrefab;

    /// <summary>
    /// Reads commands until standard input ends. Each line, and the frames it runs, finish before
    /// the next line is read.
    /// </summary>
    public static void Main()
    {
        var host = new Host(Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null) host.Run(line);
    }

    public Host(TextWriter output)
    {
        this.output = output;
        // Each host gets its own Server, so the rooms, lobby and clients of any earlier Host are
        // not seen here.
        PhotonNetwork.Server = new Server();
        // With no current world, every GameObject built below is an asset rather than part of a
        // scene.
        World.Current = null;
        // One embedded JSON resource holds the card data and the starting deck. The whole document
        // becomes the CardDataBase, with fields included, and its Deck property becomes a separate
        // list of ints.
        using (var data = typeof(CardDataBase).Assembly.GetManifestResourceStream("CardDataBase.json"))
        {
            var json = JsonDocument.Parse(data).RootElement;
            cardDataBase = json.Deserialize<CardDataBase>(new JsonSerializerOptions { IncludeFields = true });
            Deck = json.GetProperty("Deck").Deserialize<List<int>>();
        }
        // One empty Sprite serves every card, as no image files are read.
        var icon = new Sprite();
        foreach (var card in cardDataBase.Cards) card.Icon = icon;

        // The listener is bound to this prefab's own RoomButton. Instantiate rebinds listeners
        // whose target is in the copied hierarchy, so each spawned button calls its own ClickFunc.
        var roomButton = new GameObject("RoomButton") { tag = "RoomButton" };
        var roomButtonScript = roomButton.AddComponent<RoomButton>();
        Child("Text", roomButton).AddComponent<TextMeshProUGUI>();
        roomButton.AddComponent<Button>().onClick.AddListener(roomButtonScript.ClickFunc);
        // NetworkObj is a prefab holding RoomSelect, given to JoinButton in the Title scene. Its
        // ButtonPrefab points back at the room button.
        networkObj = new GameObject("NetworkObj");
        roomButtonScript.roomSelect = networkObj.AddComponent<RoomSelect>();
        roomButtonScript.roomSelect.ButtonPrefab = roomButton;
        cardPrefab = CardPrefab<CardScript>("CardPrefab", "Card");
        cardPrefab.AddComponent<Button>().onClick.AddListener(cardPrefab.GetComponent<CardScript>().ClickFunc);
        enemyCardPrefab = CardPrefab<EnemyCard>("EnemyCardPrefab", "EnemyCard");
        enemyCardPrefab.AddComponent<Button>().onClick.AddListener(enemyCardPrefab.GetComponent<EnemyCard>().ClickFunc);
        // This card gets no Button, so Show lists it as clickable only if EnemySpellCard
        // implements IPointerClickHandler.
        enemySpellCardPrefab = CardPrefab<EnemySpellCard>("EnemySpellCardPrefab", "Untagged");

        // World.Load sets World.Current before calling a builder, so every object a builder
        // creates joins the loading world's scene.
        World.Scenes["Title"] = Title;
        World.Scenes["Main"] = MainScene;
    }

    /// <summary>
    /// Each named field must exist on T, private ones included. Otherwise GetField returns null and
    /// Set throws a NullReferenceException.
    /// </summary>
    GameObject CardPrefab<T>(string name, string tag) where T : MonoBehaviour
    {
        var card = new GameObject(name) { tag = tag };
        var script = card.AddComponent<T>();
        Set(script, "cardDataBase", cardDataBase);
        foreach (var text in new[] { "CardCost", "CardName", "CardText", "CardStrength" })
            Set(script, text, Child(text, card).AddComponent<TextMeshProUGUI>());
        Set(script, "CardImage", Child("CardImage", card).AddComponent<Image>());
        // Both marks start inactive, so Show leaves them out until something activates them.
        foreach (var mark in new[] { "MovedImage", "CardFrame" })
        {
            var image = Child(mark, card);
            image.SetActive(false);
            Set(script, mark, image);
        }
        return card;
    }

    void Title()
    {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        var join = Child("JoinButton", canvas);
        var joinButton = join.AddComponent<JoinButton>();
        joinButton.NetworkObj = networkObj;
        join.AddComponent<Button>().onClick.AddListener(joinButton.ClickFunc);
    }

    void MainScene()
    {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        var gameObject = new GameObject("GameManager");
        var gameManager = gameObject.AddComponent<GameManager>();
        var netWork = gameObject.AddComponent<NetWork>();
        // Every player's Main scene gives its GameManager view id 1. An RPC sent with that id
        // therefore reaches the PunRPC methods on the peer's GameManager object, both GameManager
        // and NetWork.
        gameObject.AddComponent<PhotonView>().ViewID = 1;
        Set(gameManager, "cardDataBase", cardDataBase);
        // Each load of Main gets a fresh copy of the deck, so a game's changes reach neither
        // Host.Deck nor another player's deck.
        Set(gameManager, "Deck", Deck.ToList());
        gameManager.CardPrefab = cardPrefab;
        gameManager.EnemyCardPrefab = enemyCardPrefab;
        gameManager.EnemySpellCardPrefab = enemySpellCardPrefab;
        Child("Enemies", canvas);
        Child("Hand", canvas);
        gameManager.Decknum = Label("Decknum", canvas, "");
        gameManager.Coinnum = Label("Coinnum", canvas, "");
        gameManager.TurnText = Label("TurnText", canvas, "");
        gameManager.HP = Label("HP", canvas, "10000");
        gameManager.EnemyHP = Label("EnemyHP", canvas, "10000");
        gameManager.TurnStart = Child("TurnStart", canvas).AddComponent<Animator>();
        var turnEnd = Child("TurnEndButton", canvas).AddComponent<Button>();
        // One click runs both listeners in order: the local GameManager first, then NetWork.
        turnEnd.onClick.AddListener(gameManager.TurnEnd);
        turnEnd.onClick.AddListener(netWork.TurnEnd);
        Child("EnemyHQ", canvas).AddComponent<Button>().onClick.AddListener(gameManager.ClickEnemyHQCall);
        gameManager.endButton = Child("EndButton", canvas);
        var endButton = gameManager.endButton.AddComponent<EndButton>();
        gameManager.endButton.AddComponent<Button>().onClick.AddListener(endButton.ClickFunc);
        gameManager.endButton.SetActive(false);
    }

    /// <summary>
    /// The child is parented without moving: worldPositionStays is false, and anchoredPosition
    /// stays at its default of (0, 0).
    /// </summary>
    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static TextMeshProUGUI Label(string name, GameObject parent, string text)
    {
        var label = Child(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>Sets a serialized field by name, as Unity's loader does.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>`N click ID`, `N rclick`, `N show` or `N quit`; then every player runs two seconds of frames.</summary>
    public void Run(string line)
    {
        // A line with fewer than two words, or a first word that is not an integer, is ignored and
        // advances no frames.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length < 2 || !int.TryParse(words[0], out var player)) return;
        // The first line that names a player creates its World and loads Title, and the command
        // then applies to that fresh world.
        if (!Players.TryGetValue(player, out var world))
        {
            Players[player] = world = new World();
            world.Load("Title");
        }
        switch (words[1])
        {
            // An id that matches no object gives a null target, which Step ignores. A click on an
            // inactive object is ignored too.
            case "click" when words.Length > 2 && int.TryParse(words[2], out var id):
                world.Click(0, world.Objects.FirstOrDefault(o => o.id == id));
                break;
            case "rclick":
                // A right click has no target; it only makes Input.GetMouseButtonDown(1) true for
                // one frame.
                world.Click(1, null);
                break;
            case "show":
                Show(player, world);
                break;
            case "quit":
                // Disconnect acts on the current world's client, so the quitting world is made
                // current first. Once removed, that world is no longer stepped.
                World.Current = world;
                PhotonNetwork.Disconnect();
                Players.Remove(player);
                break;
        }
        // 2 / 0.05 rounds to 40 frames, run after every accepted line, unknown commands included.
        // The player list is copied first, because a step may change it.
        for (var frame = 0; frame < Math.Round(2 / Time.deltaTime); frame++)
            foreach (var each in Players.Values.ToList()) each.Step();
    }

    /// <summary>Each active clickable object with its id, texts and other active children, then the other texts.</summary>
    void Show(int player, World world)
    {
        output.WriteLine($"player {player}:");
        // Each object is printed once. A descendant already listed under one clickable is left out
        // of later clickables' parts and out of the trailing text list.
        var shown = new HashSet<GameObject>();
        foreach (var clickable in world.Objects.Where(o => o.activeInHierarchy && (o.GetComponent<Button>() != null || o.GetComponent<UnityEngine.EventSystems.IPointerClickHandler>() != null)))
        {
            // Tree yields the clickable, then its descendants depth-first. Each active one adds
            // its text, or "+name" when it has none. The clickable's own name is dropped, since it
            // already heads the line.
            var parts = clickable.Tree().Where(o => o.activeInHierarchy && shown.Add(o)).Select(o => TextOf(o) ?? (o == clickable ? null : "+" + o.name));
            // Example: "  [12] Card(Clone) (0, 0) 3 | Name | text | 2", with the parts joined by "
            // | ".
            output.WriteLine($"  [{clickable.id}] {clickable.name} {clickable.transform.anchoredPosition} {string.Join(" | ", parts.Where(p => p != null))}");
        }
        // Active texts that are under no clickable follow as "name: text", for example "HP:
        // 10000".
        foreach (var text in world.Objects.Where(o => o.activeInHierarchy && !shown.Contains(o) && TextOf(o) != null))
            output.WriteLine($"  {text.name}: {TextOf(text)}");
    }

    /// <summary>
    /// TextMeshProUGUI wins over a plain Text, and the result is null when neither exists. An empty
    /// string still counts as text.
    /// </summary>
    static string TextOf(GameObject o) => o.GetComponent<TextMeshProUGUI>()?.text ?? o.GetComponent<Text>()?.text;
}
