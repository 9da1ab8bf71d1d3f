/*
 * Drives two players of one host through whole games by clicks, then reads both screens to check
 * that hand, field, coin, deck, turn and HP texts agree. Each test starts from fixed decks through
 * StartGame or Battlefield. StartGame reports who goes first, so tests act through first and
 * second; after Battlefield they rely on player 1 holding the turn. Positions, strengths and texts
 * are read straight off scene objects, so a change in prefab layout or child order shows up here.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

public class GameTests : Players
{
    const int Soldier = 0, Berserker = 1, Guardian = 2, Turtle = 3, Assassin = 4, Giant = 5, Apocalypse = 6, Insight = 7;

    /// <summary>
    /// A twenty-card deck of one id: the first player starts holding 3 cards over a deck of 17, and
    /// the second holds 4 over 16.
    /// </summary>
    static int[] Cards(int id) => Enumerable.Repeat(id, 20).ToArray();

    /// <summary>
    /// Strength is the text of the card's fourth child (index 3), so this depends on the prefab's
    /// child order.
    /// </summary>
    static string Strength(Component card) => card.transform.GetChild(3).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void CreaturePlayedGoesToTheFieldOnBothScreens()
    {
        var (first, second) = StartGame(Cards(Soldier), Cards(Soldier));
        var hand = Hand(first);
        // Two clicks place the card. Coins drop from 1/1 to 0/1, field slot 0 sits at x -245, and
        // the two cards left in hand close up to x -135 and -75.
        Play(first, hand[0]);
        Assert.Equal((0, -245f, -3f), (hand[0].CardNum, hand[0].transform.anchoredPosition.x, hand[0].transform.anchoredPosition.y));
        Assert.True(hand[0].MovedImage.activeSelf);
        Assert.Equal(new[] { -135f, -75f }, Hand(first).Select(c => c.transform.anchoredPosition.x));
        Assert.Equal("0/1", Text(first, "Coinnum"));
        // The opponent sees the same card in its enemy row at slot 0, at the same x but y 150,
        // marked as just played.
        var enemy = Enemies(second).Single();
        Assert.Equal((0, -245f, 150f, "Soldier"), (enemy.CardNum, enemy.transform.anchoredPosition.x, enemy.transform.anchoredPosition.y, enemy.CardName.text));
        Assert.True(enemy.MovedImage.activeSelf);
    }

    [Fact]
    public void CreatureStaysInHandWithTooFewCoinsOrOffTurn()
    {
        // If player 2 started, this hands player 1 the turn, so the Giant is tried on turn with
        // one coin and the Soldier off turn.
        if (StartGame(Cards(Giant), Cards(Soldier)).first == 2) EndTurn(2);
        Play(1, Hand(1)[0]);
        Play(2, Hand(2)[0]);
        Assert.Equal((0, 0), (Field(1).Length, Field(2).Length));
        Assert.Equal((0, 0), (Enemies(1).Length, Enemies(2).Length));
        Assert.Equal("1/1", Text(1, "Coinnum"));
    }

    [Fact]
    public void SpellDrawsForTheCasterAndShowsToTheOpponent()
    {
        var (first, second) = StartGame(Cards(Insight), Cards(Insight));
        Play(first, Hand(first)[0]);
        // Casting spends the coin and draws two cards: the hand goes 3 − 1 + 2 = 4 and the deck 17
        // − 2 = 15.
        Assert.Equal((4, "15", "0/1"), (Hand(first).Length, Text(first, "Decknum"), Text(first, "Coinnum")));
        Assert.Equal("Insight", Find(second, "EnemySpellCardPrefab(Clone)").GetComponent<EnemySpellCard>().CardName.text);
        Assert.Equal(4, Hand(second).Length);
        host.Run($"{second} show");
        Assert.Null(Find(second, "EnemySpellCardPrefab(Clone)"));
    }

    [Fact]
    public void ApocalypseClearsBothFields()
    {
        // Decks of two let First pick each card by id whatever the hand order.
        var (first, second) = StartGame(new[] { Soldier, Apocalypse }, new[] { Soldier, Apocalypse });
        Play(first, Hand(first).First(c => c.id == Soldier));
        EndTurn(first);
        Play(second, Hand(second).First(c => c.id == Soldier));
        EndTurn(second);
        Play(first, Hand(first).First(c => c.id == Apocalypse));
        host.Run($"{second} show");
        foreach (var n in new[] { 1, 2 })
            Assert.Equal((0, 0), (Field(n).Length, Enemies(n).Length));
    }

    [Fact]
    public void TurnEndPassesTheTurn()
    {
        var (first, second) = StartGame(Cards(Soldier), Cards(Soldier));
        Play(first, Hand(first)[0]);
        EndTurn(first);
        // Ending the turn raises the first player's coins to 2/2 and draws one card: the hand goes
        // 2 + 1 = 3 and the deck 17 − 1 = 16.
        Assert.Equal(("2/2", "16", "Wait"), (Text(first, "Coinnum"), Text(first, "Decknum"), Text(first, "TurnText")));
        Assert.Equal(3, Hand(first).Length);
        // The just-played marker is cleared on both screens once the turn passes.
        Assert.False(Field(first).Single().MovedImage.activeSelf);
        Assert.Equal("YourTurn", Text(second, "TurnText"));
        Assert.False(Enemies(second).Single().MovedImage.activeSelf);
    }

    [Fact]
    public void TurnEndDoesNothingOffTurnOrDuringABattle()
    {
        Battlefield(Cards(Soldier), Cards(Soldier));
        EndTurn(2);
        Assert.Equal(("YourTurn", "Wait"), (Text(1, "TurnText"), Text(2, "TurnText")));
        Click(1, Field(1)[0]);
        // The attack starts with a direct click on player 1's world. Five frames let the battle
        // begin before the turn end is clicked mid-battle, and forty more frames pass before the
        // check that the turn never passed.
        Use(1).Click(0, Enemies(1)[0].gameObject);
        Frames(5);
        Use(1).Click(0, Find(1, "TurnEndButton"));
        Frames(40);
        Assert.Equal(("YourTurn", "Wait"), (Text(1, "TurnText"), Text(2, "TurnText")));
    }

    [Fact]
    public void MaxCoinStopsAtNine()
    {
        var (first, second) = StartGame();
        // At one more coin per turn end (1/1 becomes 2/2 after the first), nine rounds would pass
        // 9, but the display stops at 9/9.
        for (var turn = 0; turn < 9; turn++)
        {
            EndTurn(first);
            EndTurn(second);
        }
        Assert.Equal("9/9", Text(first, "Coinnum"));
    }

    [Fact]
    public void FieldHoldsSixCards()
    {
        var (first, second) = StartGame(Cards(Soldier), Cards(Soldier));
        for (var turn = 0; turn < 4; turn++)
        {
            foreach (var card in Hand(first)) Play(first, card);
            EndTurn(first);
            EndTurn(second);
        }
        // With six cards out, this play is refused: coins stay 5/5, so none were spent, and one
        // card stays in hand.
        Play(first, Hand(first)[0]);
        Assert.Equal((6, 1, "5/5"), (Field(first).Length, Hand(first).Length, Text(first, "Coinnum")));
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, Enemies(second).Select(c => c.CardNum));
    }

    [Fact]
    public void AttackPlaysTheSameBattleOnBothScreens()
    {
        Battlefield(Cards(Turtle), Cards(Soldier));
        // An extra round gives player 2 a second Soldier, so after the first Soldier is beaten the
        // survivor must move into slot 0 on both screens.
        EndTurn(1);
        Play(2, Hand(2)[0]);
        EndTurn(2);
        Click(1, Field(1)[0]);
        Click(1, Enemies(1)[0]);
        Assert.Equal((0, -245f), (Enemies(1).Single().CardNum, Enemies(1).Single().transform.anchoredPosition.x));
        Assert.Equal((0, -245f), (Field(2).Single().CardNum, Field(2).Single().transform.anchoredPosition.x));
        Assert.Equal(("1000", "1000"), (Strength(Field(1)[0]), Strength(Enemies(2)[0])));
        Assert.True(Field(1)[0].MovedImage.activeSelf);
        Assert.True(Enemies(2)[0].MovedImage.activeSelf);
    }

    /// <summary>
    /// Each row gives the strength left on attacker and defender, or null when that card is gone,
    /// since SingleOrDefault yields null for an empty side. A Berserker beats a Soldier keeping
    /// 500, a Guardian survives a Soldier with 500, and Soldier and Turtle both stay at 1000.
    /// </summary>
    [Theory]
    [InlineData(Berserker, Soldier, "500", null)]
    [InlineData(Soldier, Guardian, null, "500")]
    [InlineData(Soldier, Turtle, "1000", "1000")]
    public void SkillsChangeTheBattle(int attacker, int defender, string attackerLeft, string defenderLeft)
    {
        Battlefield(Cards(attacker), Cards(defender));
        Click(1, Field(1)[0]);
        Click(1, Enemies(1)[0]);
        Assert.Equal(attackerLeft, Field(1).Select(Strength).SingleOrDefault());
        Assert.Equal(attackerLeft, Enemies(2).Select(Strength).SingleOrDefault());
        Assert.Equal(defenderLeft, Field(2).Select(Strength).SingleOrDefault());
        Assert.Equal(defenderLeft, Enemies(1).Select(Strength).SingleOrDefault());
    }

    [Fact]
    public void HqAttacksDownToVictory()
    {
        // The Assassin reaches the HQ although a Soldier stands on the enemy field. Each hit takes
        // 5000, so HP goes from 10000 to 5000, and the second hit, a round later, ends the game.
        Battlefield(Cards(Assassin), Cards(Soldier));
        Click(1, Field(1)[0]);
        Click(1, "EnemyHQ");
        Assert.Equal(("5000", "5000"), (Text(1, "EnemyHP"), Text(2, "HP")));
        EndTurn(1);
        EndTurn(2);
        Click(1, Field(1)[0]);
        Click(1, "EnemyHQ");
        Assert.Equal(("Victory", "Lose"), (Text(1, "TurnText"), Text(2, "TurnText")));
        Assert.NotNull(Find(1, "EndButton"));
        Assert.NotNull(Find(2, "EndButton"));
    }

    [Fact]
    public void HqRefusedWhileTheEnemyFieldHoldsACard()
    {
        // The Turtle's HQ attack is refused while the Soldier stands, leaving 10000. After the
        // Soldier is beaten and a round passes, the Turtle hits for its 1000, giving 9000.
        Battlefield(Cards(Turtle), Cards(Soldier));
        Click(1, Field(1)[0]);
        Click(1, "EnemyHQ");
        Assert.Equal("10000", Text(1, "EnemyHP"));
        Click(1, Enemies(1)[0]);
        EndTurn(1);
        EndTurn(2);
        Click(1, Field(1)[0]);
        Click(1, "EnemyHQ");
        Assert.Equal(("9000", "9000"), (Text(1, "EnemyHP"), Text(2, "HP")));
    }

    [Fact]
    public void RightClickCancelsAndSwallowsTheNextClick()
    {
        // A right click drops the selection and swallows the next click, so the frame shows again
        // only on the second click after it.
        var (first, _) = StartGame(Cards(Soldier), Cards(Soldier));
        var card = Hand(first)[0];
        Click(first, card);
        Assert.True(card.CardFrame.activeSelf);
        host.Run($"{first} rclick");
        Assert.False(card.CardFrame.activeSelf);
        Click(first, card);
        Assert.False(card.CardFrame.activeSelf);
        Click(first, card);
        Assert.True(card.CardFrame.activeSelf);
    }

    [Fact]
    public void SelectedFieldCardClickedAgainIsDeselected()
    {
        // Clicking a selected field card again clears both its frame and GameManager.SelectCard.
        Battlefield(Cards(Soldier), Cards(Soldier));
        Click(1, Field(1)[0]);
        Assert.NotNull(Find(1, "GameManager").GetComponent<GameManager>().SelectCard);
        Click(1, Field(1)[0]);
        Assert.False(Field(1)[0].CardFrame.activeSelf);
        Assert.Null(Find(1, "GameManager").GetComponent<GameManager>().SelectCard);
    }

    [Fact]
    public void CardAddedAtRuntimeWorksAsAnId()
    {
        var (first, second) = StartGame();
        var gameManager = Find(first, "GameManager");
        var field = BindingFlags.Instance | BindingFlags.NonPublic;
        // Reads GameManager's private card database by reflection and hands it to a new DBManager,
        // so a card added there is known to the game.
        var cardDataBase = (CardDataBase)typeof(GameManager).GetField("cardDataBase", field).GetValue(gameManager.GetComponent<GameManager>());
        var dbManager = new GameObject("DBManager").AddComponent<DBManager>();
        typeof(DBManager).GetField("cardDataBase", field).SetValue(dbManager, cardDataBase);
        dbManager.AddCardData(new Card { Name = "Phoenix" });
        // The new card is taken to be last, so Count − 1 is sent as its id, and the opponent must
        // show it by name.
        gameManager.GetComponent<NetWork>().SendCardFunc(cardDataBase.Cards.Count - 1);
        host.Run($"{second} show");
        Assert.Equal("Phoenix", Enemies(second).Single().CardName.text);
    }
}
