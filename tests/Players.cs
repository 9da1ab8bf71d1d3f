using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Players of one host, clicking and reading their screens as a person would.</summary>
public abstract class Players
{
    protected readonly Host host = new Host(TextWriter.Null);

    /// <summary>Player n's world, from the title when first named.</summary>
    protected World Use(int n)
    {
        if (!host.Players.ContainsKey(n)) host.Run($"{n} show");
        return World.Current = host.Players[n];
    }

    protected GameObject[] Tagged(int n, string tag)
    {
        Use(n);
        return GameObject.FindGameObjectsWithTag(tag);
    }

    protected GameObject Find(int n, string name)
    {
        Use(n);
        return GameObject.Find(name);
    }

    protected string Text(int n, string name) => Find(n, name).GetComponent<TextMeshProUGUI>().text;

    protected void Click(int n, GameObject target) => host.Run($"{n} click {target.id}");

    protected void Click(int n, string name) => Click(n, Find(n, name));

    protected void Click(int n, Component target) => Click(n, target.gameObject);

    protected string[] RoomTexts(int n) => Tagged(n, "RoomButton").Select(b => b.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text).ToArray();

    protected void EnterRoom(int n, int room) => Click(n, Tagged(n, "RoomButton").First(b => b.GetComponent<RoomButton>().ButtonId == room));

    protected CardScript[] Hand(int n) => Tagged(n, "Card").Select(c => c.GetComponent<CardScript>()).Where(c => !c.IsField).OrderBy(c => c.Hand).ToArray();

    protected CardScript[] Field(int n) => Tagged(n, "Card").Select(c => c.GetComponent<CardScript>()).Where(c => c.IsField).OrderBy(c => c.CardNum).ToArray();

    protected EnemyCard[] Enemies(int n) => Tagged(n, "EnemyCard").Select(c => c.GetComponent<EnemyCard>()).OrderBy(c => c.CardNum).ToArray();

    /// <summary>Players 1 and 2 from the title into Room0, each Main scene with its deck; returns who goes first.</summary>
    protected (int first, int second) StartGame(int[] deck1 = null, int[] deck2 = null)
    {
        var deck = host.Deck;
        foreach (var (n, own) in new[] { (1, deck1), (2, deck2) })
        {
            host.Deck = own?.ToList() ?? deck;
            Click(n, "JoinButton");
            EnterRoom(n, 0);
        }
        return Text(1, "TurnText") == "YourTurn" ? (1, 2) : (2, 1);
    }

    /// <summary>Clicks a hand card twice: a creature goes to the field, a spell is cast.</summary>
    protected void Play(int n, CardScript card)
    {
        Click(n, card);
        Click(n, card);
    }

    protected void EndTurn(int n) => Click(n, "TurnEndButton");

    /// <summary>Each player's first hand card on its field; then player 1's turn, its card ready.</summary>
    protected void Battlefield(int[] deck1, int[] deck2)
    {
        var (first, second) = StartGame(deck1, deck2);
        Play(first, Hand(first)[0]);
        EndTurn(first);
        Play(second, Hand(second)[0]);
        EndTurn(second);
        if (first == 2) EndTurn(2);
    }

    /// <summary>Frames for every player, for what happens within an animation.</summary>
    protected void Frames(int count)
    {
        for (var i = 0; i < count; i++)
            foreach (var world in host.Players.Values.ToList()) world.Step();
    }
}
