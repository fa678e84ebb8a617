/*
 * Tests the match rules by setting a LudoGameController's pipe-separated State, calling Play with
 * a card value and comparing the State written back. Match builds that text from a player count,
 * the seat to move and sixteen piece progresses, four per seat, where -1 means the yard.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public sealed class RulesTests
{
    private const string Names = "PLAYER 1~PLAYER 2~PLAYER 3~PLAYER 4";

    private static LudoGameController Match(string players, string turn, string pieces)
    {
        var match = new GameObject("Rules").AddComponent<LudoGameController>();
        // The two zeros become the last card and a count of plays, as the Play assertions show.
        match.State = "NDL4|" + players + "|" + turn + "|0|0|NORMAL||" + Names + "|" + pieces;
        return match;
    }

    [Fact]
    public void StateTextStartsAsNewOnlineSnapshotWritesItAndReadsBackAsWritten()
    {
        Game.Start();
        var flow = Object.FindObjectOfType<MolookScreenFlow>();
        // NewOnlineSnapshot is non-public, so reflection calls it for four players.
        var snapshot = (string)typeof(MolookScreenFlow).GetMethod("NewOnlineSnapshot", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(flow, new object[] { 4 });
        var match = new GameObject("Rules").AddComponent<LudoGameController>();
        match.ConfigureLocal(4);
        match.Initialize(Object.FindObjectOfType<MolookLudoBootstrap>());
        Assert.Equal(snapshot, match.State);

        const string midGame = "NDL4|3|2|5|17|NORMAL||" + Names + "|0,56,-1,12,51,-1,-1,-1,3,-1,-1,-1,-1,-1,-1,-1";
        match.State = midGame;
        Assert.Equal(midGame, match.State);
    }

    [Fact]
    public void CardsMoveTheFirstMovablePieceAndPassTheTurn()
    {
        // A yard piece leaves only on a 6, to its start square.
        var match = Match("2", "0", "-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1");
        match.Play(5);
        // Turn 0 passes to 1, card 5 is stored and the count goes from 0 to 1, but no piece moves.
        Assert.EndsWith("|1|5|1|NORMAL||" + Names + "|-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1", match.State);
        match.Play(6);
        // Seat 1's first piece, index 4, leaves the yard at 0, and the turn wraps to 0.
        Assert.EndsWith("|0|6|2|NORMAL||" + Names + "|-1,-1,-1,-1,0,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1", match.State);

        // No piece goes past home, so the card moves the next piece that it can.
        match = Match("4", "0", "54,10,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1");
        match.Play(3);
        // 54 plus 3 passes 56, so the piece at 10 moves instead.
        Assert.EndsWith("|1|3|1|NORMAL||" + Names + "|54,13,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1", match.State);
    }

    [Fact]
    public void LandingOnAnotherSeatsPieceSendsItToItsYard()
    {
        // Seat 1 starts 13 squares on from seat 0, so its progress 0 is seat 0's 13.
        var match = Match("4", "0", "10,-1,-1,-1,0,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1");
        match.Play(3);
        Assert.EndsWith("|13,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1", match.State);
    }

    [Fact]
    public void AllFourPiecesHomeWins()
    {
        var match = Match("4", "3", "-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,56,56,53,56");
        match.Play(3);
        // 53 plus 3 makes 56, so PLAYER 4 is recorded as winner.
        Assert.Equal("NDL4|4|0|3|1|NORMAL|PLAYER 4|" + Names + "|-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,56,56,56,56", match.State);
    }
}
