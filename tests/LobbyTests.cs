/*
 * Checks the lobby's room list, joining and leaving across up to three players, reading each room
 * button by its label text.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

public class LobbyTests : Players
{
    /// <summary>
    /// Ten vacant-room labels (空室), followed by the back-to-title label, in button order.
    /// </summary>
    static readonly string[] EmptyRooms = Enumerable.Range(0, 10).Select(i => $"Room{i} 空室").Append("タイトルへ戻る").ToArray();

    [Fact]
    public void JoinShowsTenRoomsAndTheWayBack()
    {
        Click(1, "JoinButton");
        Assert.Equal(EmptyRooms, RoomTexts(1));
    }

    [Fact]
    public void RoomListFollowsTheRoomsOfOthers()
    {
        foreach (var n in new[] { 1, 2, 3 }) Click(n, "JoinButton");
        // A room reads waiting (待機中) with one player and in use (使用中) with two. Once player 1
        // quits, every room reads vacant again.
        EnterRoom(1, 4);
        Assert.Equal("Room4待機中", RoomTexts(3)[4]);
        EnterRoom(2, 4);
        Assert.Equal("Room4 使用中", RoomTexts(3)[4]);
        host.Run("1 quit");
        Assert.Equal(EmptyRooms, RoomTexts(3));
    }

    [Fact]
    public void BackToTitleThenJoinAgain()
    {
        Click(1, "JoinButton");
        // Room id -1 is the back-to-title button, after which no room buttons remain.
        EnterRoom(1, -1);
        Assert.Empty(RoomTexts(1));
        Click(1, "JoinButton");
        Assert.Equal(EmptyRooms, RoomTexts(1));
    }

    [Fact]
    public void TwoPlayersStartAndAThirdStaysOut()
    {
        var (first, second) = StartGame();
        Assert.Equal(("YourTurn", "Wait"), (Text(first, "TurnText"), Text(second, "TurnText")));
        Assert.Equal((3, 4), (Hand(first).Length, Hand(second).Length));
        Assert.Equal(("17", "16"), (Text(first, "Decknum"), Text(second, "Decknum")));
        Assert.Equal(("1/1", "1/1"), (Text(first, "Coinnum"), Text(second, "Coinnum")));
        Click(3, "JoinButton");
        // Room0 is full, so the third player ends in no room with no hand, the game's hands are
        // untouched, and its list shows Room0 in use.
        EnterRoom(3, 0);
        Use(3);
        Assert.Null(PhotonNetwork.CurrentRoom);
        Assert.Empty(Hand(3));
        Assert.Equal((3, 4), (Hand(first).Length, Hand(second).Length));
        Click(3, "JoinButton");
        Assert.Equal("Room0 使用中", RoomTexts(3)[0]);
    }

    [Fact]
    public void OpponentLeavingWins()
    {
        var (first, second) = StartGame();
        host.Run($"{first} quit");
        Assert.Equal("Victory", Text(second, "TurnText"));
        Assert.NotNull(Find(second, "EndButton"));
    }

    [Fact]
    public void EndButtonBackToTitleAndJoinAgain()
    {
        // After the game ends, the End button returns to the title, and Room0 is vacant again.
        StartGame();
        host.Run("1 quit");
        Click(2, "EndButton");
        Click(2, "JoinButton");
        Assert.Equal(EmptyRooms, RoomTexts(2));
    }
}
