/*
 * Drives the table scene through Engine frames and text commands. Sit builds a table for a given
 * cash and deals again until no opponent is within three free tiles of finishing. Lay replaces the
 * player's bar with chosen tiles through Place. Do sends move, draw, take, discard, finish and
 * wait commands that must return null. Each test then compares the game state with what the bar,
 * discard slots, timer, messages and win or lose screens show.
 */
using System.Text.RegularExpressions;
using Okey.Business;
using Okey.Business.util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static RulesTests;

public class TableTests
{
    /// <summary>
    /// Each Sit replaces t, so State and Hand read the current table; Hand is seat 0, the player.
    /// </summary>
    Table t;
    GameState State => t.game.gameState;
    List<Tile> Hand => State.GetPlayerTiles()[0];

    /// <summary>
    /// Sits down at a new table, dealt again while an opponent could finish with one more tile, so that no opponent
    /// ends the game in the turns a test waits through.
    /// </summary>
    void Sit(int cash = 1000)
    {
        do
        {
            // Cash is set before the scene is built because sitting down takes the entry fee, as
            // the fee test checks.
            PlayerProfile.SetPlayerCash(cash);
            t = Scenes.Table();
            // A zero-length frame runs the new scene once before its deal is checked.
            Engine.Frame(0);
        }
        while (!NoOpponentCanFinish(1));
    }

    /// <summary>True when each opponent from this seat on has more than three tiles left out of its best grouping.</summary>
    bool NoOpponentCanFinish(int seat) =>
        State.GetPlayerTiles().Skip(seat).All(hand => new SmartOkeyBot().Play(t.game.joker, hand, false).GetFreeTiles().Count > 3);

    /// <summary>
    /// Any non-null reply from a command fails the test.
    /// </summary>
    static void Do(string command) => Assert.Null(Scenes.Do(command));

    static Tile TileIn(GameObject slot)
    {
        if (slot.transform.childCount == 0) return null;
        // The last child is read as the slot's tile, because a slot can hold more than one child
        // until destroyed children leave.
        var pt = slot.transform.GetChild(slot.transform.childCount - 1).GetComponent<PlayerTile>();
        return new Tile(pt.value, pt.color, pt.falseJoker, pt.joker);
    }

    Tile Bar(int slot) => TileIn(t.slots[slot]);
    /// <summary>
    /// FindIndex returns −1 when no slot matches.
    /// </summary>
    int FirstFull => t.slots.FindIndex(s => s.transform.childCount > 0);
    int FirstEmpty => t.slots.FindIndex(s => s.transform.childCount == 0);
    /// <summary>
    /// One flag per entry of t.opponents, true when its Image shows its active sprite.
    /// </summary>
    bool[] Active => t.opponents.Select(ai => ai.GetComponent<Image>().sprite == ai.PlayerActiveImage).ToArray();

    /// <summary>
    /// Deals the player these tiles, one a bar slot from slot 0 ("-" an empty slot), laid as a player would; tiles
    /// left over go to the centre. False, with the bar as it was, when the deal cannot hold them.
    /// </summary>
    bool Lay(string bar)
    {
        // RemoveEmptyEntries lets the trailing space in Finished pass. Every remaining name, "-"
        // included, takes one slot.
        string[] names = bar.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        List<Tile> tiles = names.Where(n => n != "-").Select(T).ToList();
        // The wanted tiles are swapped into the front of the hand, and the rest of the hand goes
        // to the centre. For example, Finished has 14 tiles, so the fifteenth dealt tile goes to
        // the centre; with Finished + "K9" none does.
        if (!Place(State, Hand, 0, tiles)) return false;
        State.GetTiles().AddRange(Hand.Skip(tiles.Count));
        Hand.Clear();
        foreach (GameObject slot in t.slots)
            foreach (Transform tile in slot.transform) UnityEngine.Object.Destroy(tile.gameObject);
        for (int i = 0; i < names.Length; i++)
        {
            // A "-" leaves an empty slot, which splits the bar into groups; Hand gets the tiles in
            // bar order.
            if (names[i] == "-") continue;
            Hand.Add(T(names[i]));
            t.game.GetTileGameObject(Hand.Last(), t.slots[i].transform);
        }
        Engine.Frame(0);
        return true;
    }

    /// <summary>
    /// Four groups (3 + 3 + 4 + 4 = 14 tiles) take slots 0 to 18, so a fifteenth tile appended
    /// after the trailing space lands in slot 19, the one the finish tests use.
    /// </summary>
    const string Finished = "K1 K2 K3 - M1 M2 M3 - T1 T2 T3 T4 - - S5 S6 S7 S8 - ";
    /// <summary>
    /// Fifteen tiles with no run or set among them; S1 in slot 0 and S4 in slot 1 are the tiles the
    /// discard tests use.
    /// </summary>
    const string Loose = "S1 S4 S7 S10 S13 K2 K5 K8 K11 M3 M6 M9 M12 T2 T9";

    /// <summary>
    /// Seat 1 draws the centre's top tile, a K3 that makes its run, and leaves the player's discard. False when the
    /// deal cannot hold these tiles.
    /// </summary>
    bool Seat1TakesTheCentre(string hand = "K1 K2 K6 K10 M4 M8 M12 T3 T7 T11 S5 S9 S13 S1") =>
        Place(State, State.GetPlayerTiles()[1], 0, Tiles(hand)) && Place(State, State.GetTiles(), 0, Tiles("K3"));

    [Fact]
    public void TheDealShowsTheFaceUpTileAndTheTilesLeft()
    {
        Sit();
        Tile faceUp = State.GetFaceUpTile();
        var gosterge = t.game.gostergeObject.GetComponent<PlayerTile>();
        Assert.Equal(faceUp, new Tile(gosterge.value, gosterge.color));
        Assert.Equal(faceUp.GetTileName(), t.game.gostergeObject.GetComponent<Image>().sprite.name);
        Assert.Equal(State.GetTilesCount().ToString(), t.game.txtTileCount.text);
    }

    [Fact]
    public void SittingDownTakesTheEntryFeeOrSaysTheCashIsShort()
    {
        PlayerProfile.SetPlayerRoom(2);
        // The room is set back in finally, so later tests, which run one at a time, see room 1
        // even if Sit throws.
        try
        {
            Sit(500);
        }
        finally
        {
            PlayerProfile.SetPlayerRoom(1);
        }
        // In room 2 the fee takes all 500, and the player's clock starts at 30 s.
        Assert.Equal(0, PlayerProfile.PlayerCash);
        Assert.Equal(30, t.game.playerTime);
        Assert.Equal("30", t.game.playerTimeText.text);
        Assert.False(t.game.messageBox.activeSelf);

        // With 50 the cash is kept, and the message box shows the refusal text.
        Sit(50);
        Assert.Equal(50, PlayerProfile.PlayerCash);
        Assert.True(t.game.messageBox.activeSelf);
        Assert.Equal("Bu masaya oturmak için paranız yetmiyor.", t.game.txtMessageBox.text);
    }

    [Fact]
    public void TheBarShowsTheBotsSeriesThenTheFreeTilesByColour()
    {
        Sit();
        Hand hand = new SmartOkeyBot().Play(t.game.joker, Hand, true);
        var groups = t.player.GetPlayerBarSlots().Select(g => string.Join(" ", g)).ToList();
        var series = hand.GetSeries().Select(s => string.Join(" ", s)).ToList();
        // The bar shows the bot's player-mode series first, in order. The next line checks that
        // every hand tile appears once on the bar.
        Assert.Equal(series, groups.Take(series.Count));
        Assert.Equal(Hand.Select(x => x.ToString()).Order(), t.slots.Select(s => TileIn(s)?.ToString()).Where(x => x != null).Order());
        // The free tiles' order by colour, then value, is checked only when the bot found no
        // pairs.
        if (hand.GetPairs().Count == 0)
        {
            var free = hand.GetFreeTiles().OrderBy(x => x.color).ThenBy(x => x.value).Select(x => x.ToString());
            Assert.Equal(string.Join(" ", free), string.Join(" ", groups.Skip(series.Count)));
        }
    }

    [Fact]
    public void EachOpponentGetsAGenderAvatarNameAndMoney()
    {
        var names = new HashSet<string>();
        // Twenty tables give 60 opponents, enough for the test to expect names from both name
        // lists.
        for (int i = 0; i < 20; i++)
        {
            Sit();
            var loader = GameObject.FindWithTag("Game").GetComponent<ResourceLoader>();
            foreach (PlayerAI ai in t.opponents)
            {
                bool man = loader.manNames.Contains(ai.myName.text);
                // The name picks the gender, and the avatar must come from that gender's sprite
                // list.
                Assert.True(man || loader.womanNames.Contains(ai.myName.text));
                Assert.Contains(ai.myImage.sprite, man ? loader.manSprites : loader.womanSprites);
                // Money shows as $, then 1, 2 or 3, then one digit, then 00, for example $2500.
                Assert.Matches(@"^\$[1-3]\d00$", ai.myMoney.text);
                names.Add(ai.myName.text);
            }
        }
        Assert.Contains("Murat", names);
        Assert.Contains("Zeynep", names);
    }

    [Fact]
    public void ATileMovesToAnEmptySlotAndBackFromAFullOne()
    {
        Sit();
        int from = FirstFull, to = FirstEmpty;
        Tile tile = Bar(from);
        // A move to an empty slot carries the tile over. Moving it onto a full slot below leaves
        // both tiles where they were, with one child in the target.
        Do($"move {from} {to}");
        Assert.Equal(tile, Bar(to));
        Assert.Null(Bar(from));
        int full = t.slots.FindIndex(s => s.transform.childCount > 0 && TileIn(s) != tile);
        Tile other = Bar(full);
        Do($"move {to} {full}");
        Assert.Equal(tile, Bar(to));
        Assert.Equal(other, Bar(full));
        Assert.Equal(1, t.slots[full].transform.childCount);
    }

    [Fact]
    public void DrawingFromTheCentrePutsTheDrawnTileOnTheBar()
    {
        Sit();
        Do($"discard {FirstFull}");
        // After the discard, 14 s covers the three opponents' turns: 5.5 s reaches seat 2 and 8 s
        // more reaches the player, as the timer test shows.
        Do("wait 14");
        int count = State.GetTilesCount(), slot = FirstEmpty;
        Do($"draw {slot}");
        Assert.Equal(15, Hand.Count);
        Assert.Equal(Hand.Last(), Bar(slot));
        Assert.Equal(count - 1, State.GetTilesCount());
        Assert.Equal((count - 1).ToString(), t.game.txtTileCount.text);
        // After the draw the end slot's first child is transparent again.
        Assert.Equal(0, t.endSlot.transform.GetChild(0).GetComponent<Image>().color.a);
    }

    [Fact]
    public void TakingTheDiscardShowsTheTileBeneath()
    {
        Sit();
        Do($"discard {FirstFull}");
        Do("wait 14");
        // myGetSlot shows seat 3's discard, the one the player may take. The centre's first tile
        // is moved beneath it so that taking reveals a known tile.
        Tile top = State.TopDiscardedTileOfPlayer(3), beneath = State.GetTiles()[0];
        Assert.Equal(top, TileIn(t.player.myGetSlot));
        State.GetTiles().RemoveAt(0);
        State.GetDiscardedTiles()[3].Add(beneath);
        int slot = FirstEmpty;
        Do($"take {slot}");
        Assert.Equal(top, Bar(slot));
        Assert.Equal(top, Hand.Last());
        Assert.Equal(beneath, TileIn(t.player.myGetSlot));
        Assert.Equal(beneath, State.TopDiscardedTileOfPlayer(3));
    }

    [Fact]
    public void DiscardingNeedsADrawFirstAfterTheFirstTurn()
    {
        do Sit();
        while (!Lay(Loose) || !Seat1TakesTheCentre() || !NoOpponentCanFinish(2));
        // On the first turn the player holds 15 tiles and may discard without a draw.
        Do("discard 0");
        Assert.Equal(T("S1"), TileIn(t.player.myDiscardSlot));
        Assert.Equal(T("S1"), State.TopDiscardedTileOfPlayer(0));
        Assert.Equal(1, State.GetTurn());
        Do("wait 14");
        // Holding 14, the player must draw first. The discard is refused with a message, and S4
        // stays in slot 1.
        Do("discard 1");
        Assert.Equal("Lütfen Bir Taş Çekin", t.game.txtMessage.text);
        Assert.Equal(T("S4"), Bar(1));
        Assert.Equal(T("S1"), TileIn(t.player.myDiscardSlot));
        // Dragging the hidden centre tile onto the discard slot is not a draw; it stays
        // transparent, and the draw command that follows is needed.
        Engine.Drag(t.endSlot.transform.GetChild(0).gameObject, t.player.myDiscardSlot);
        Assert.Equal(0, t.endSlot.transform.GetChild(0).GetComponent<Image>().color.a);
        Do("draw 0");
        Do("discard 1");
        Assert.Equal(T("S4"), TileIn(t.player.myDiscardSlot));
        Assert.Equal(1, t.player.myDiscardSlot.transform.childCount);
        Assert.Equal(14, Hand.Count);
    }

    [Fact]
    public void TheOpponentsPlayInTurnThenTheTimerStartsAgain()
    {
        Sit();
        Do($"discard {FirstFull}");
        // opponents[0] is seat 1, lit while it plays, and the player's timer is hidden.
        Assert.Equal(new[] { true, false, false }, Active);
        Assert.False(t.game.timerObject.activeSelf);
        // 5.5 s later seat 1 has discarded and seat 2 is lit. 8 s more bring the turn back to the
        // player with no opponent lit.
        Do("wait 5.5");
        Assert.Equal(2, State.GetTurn());
        Assert.Equal(State.TopDiscardedTileOfPlayer(1), TileIn(t.discardSlots[1]));
        Assert.Equal(new[] { false, true, false }, Active);
        Do("wait 8");
        Assert.Equal(0, State.GetTurn());
        Assert.Equal(new[] { false, false, false }, Active);
        Assert.All(State.GetPlayerTiles().Skip(1), hand => Assert.Equal(14, hand.Count));
        Assert.Equal(State.TopDiscardedTileOfPlayer(3), TileIn(t.player.myGetSlot));
        Assert.True(t.game.timerObject.activeSelf && t.game.timerEnabled);
    }

    [Fact]
    public void WhenTimeRunsOutThePlayerDrawsAndDiscardsByItself()
    {
        Sit();
        // 10.2 s covers the opponents' turns, and the player's clock shows 35. After 35.3 s more,
        // auto-play switches on.
        Do("wait 10.2");
        Assert.Equal("Sıra Sizde, Taş atmanız bekleniyor", t.game.txtMessage.text);
        Assert.Equal("35", t.game.playerTimeText.text);
        Do("wait 35.3");
        Assert.True(t.player.playAuto);
        int from = FirstFull;
        Tile tile = Bar(from);
        // In auto-play a move on the bar is ignored, and within 2 s the player has drawn and
        // discarded back to 14.
        Do($"move {from} {t.slots.FindIndex(from + 1, s => s.transform.childCount > 0)}");
        Assert.Equal(tile, Bar(from));
        Do("wait 2");
        Assert.Equal(14, Hand.Count);
        Assert.Equal(State.TopDiscardedTileOfPlayer(0), TileIn(t.player.myDiscardSlot));
        Do("wait 14");
        int count = State.GetTilesCount();
        // A later round under auto-play takes one centre tile, keeps 14 in hand and passes the
        // turn to seat 1.
        Do("wait 45.5");
        Assert.Equal(count - 1, State.GetTilesCount());
        Assert.Equal(14, Hand.Count);
        Assert.Equal(1, State.GetTurn());
        Assert.Equal(State.TopDiscardedTileOfPlayer(0), TileIn(t.player.myDiscardSlot));
    }

    [Fact]
    public void FinishingShowsTheWinScreenAndCreditsTheCash()
    {
        do Sit(1000);
        while (!Lay(Finished + "K9"));
        Do("finish 19");
        var screen = t.game.winScreen.GetComponent<GameWinLoseScreen>();
        Assert.True(t.game.winScreen.activeSelf);
        Assert.Equal(PlayerProfile.PlayerName, screen.txtPlayerName.text);
        Assert.Equal("4 Katı", screen.txtRate.text);
        // From 1000, the room 1 win brings the cash to 1300. The win line and close button appear
        // only after the 41 s wait.
        Assert.Equal("$1300", screen.txtTotalCash.text);
        Assert.Equal(1300, PlayerProfile.PlayerCash);
        Assert.False(screen.btnClose.activeSelf);
        Do("wait 41");
        Assert.Equal("$400", screen.txtWinLoseCash.text);
        Assert.True(screen.btnClose.activeSelf);
    }

    [Fact]
    public void FinishingWithTheJokerDoublesTheWin()
    {
        do Sit(1000);
        while (!Lay(Finished + t.game.joker));
        Do("finish 19");
        var screen = t.game.winScreen.GetComponent<GameWinLoseScreen>();
        Assert.Equal("4 Katı x 2", screen.txtRate.text);
        // The result is 1700, against 1300 when finishing with K9.
        Assert.Equal(1700, PlayerProfile.PlayerCash);
        Do("wait 1");
        Assert.Matches(@"^\$\d+ x 2$", screen.txtWinLoseCash.text);
    }

    [Fact]
    public void AnUnfinishedBarSendsTheFinishingTileBack()
    {
        do Sit();
        while (!Lay(Loose) || !Seat1TakesTheCentre() || !NoOpponentCanFinish(2));
        // A loose bar cannot finish: a message shows, and S1 returns to slot 0.
        Do("finish 0");
        Assert.Equal("Hatalı Taş Dizimi", t.game.txtMessage.text);
        Assert.Equal(T("S1"), Bar(0));
        Do("discard 0");
        Do("wait 14");
        // Finishing also needs a draw first after the opening turn, so S4 stays in slot 1.
        Do("finish 1");
        Assert.Equal("Lütfen Bir Taş Çekin", t.game.txtMessage.text);
        Assert.Equal(T("S4"), Bar(1));
        Assert.False(t.game.winScreen.activeSelf);
    }

    [Fact]
    public void AnOpponentsWinShowsTheLoseScreen()
    {
        do Sit(1000);
        while (!Lay(Loose) || !Seat1TakesTheCentre("K1 K2 M1 M2 M3 T1 T2 T3 T4 S5 S6 S7 S8 K9"));
        Do("discard 0");
        Do("wait 2");
        var screen = t.game.loseScreen.GetComponent<GameWinLoseScreen>();
        Assert.True(t.game.loseScreen.activeSelf);
        Assert.True(t.game.isGameFinished);
        Assert.Equal(t.opponents[0].myName.text, screen.txtPlayerName.text);
        Assert.Equal("4 Katı", screen.txtRate.text);
        // From 1000 the loss leaves 900. The turn stays at 1 because play stops with seat 1's win.
        Assert.Equal("$900", screen.txtTotalCash.text);
        Do("wait 10");
        Assert.Equal("$100", screen.txtWinLoseCash.text);
        Assert.True(screen.btnClose.activeSelf);
        Assert.Equal(1, State.GetTurn());
    }

    [Fact]
    public void AnEmptyCentreEndsTheGame()
    {
        Sit();
        // With the centre empty, an opponent's turn brings up the message box, and 12 s later the
        // turn is still 2.
        State.GetTiles().Clear();
        Do($"discard {FirstFull}");
        Do("wait 2");
        Assert.True(t.game.messageBox.activeSelf);
        Assert.Equal("Taş kalmadı.", t.game.txtMessageBox.text);
        Do("wait 12");
        Assert.Equal(2, State.GetTurn());
    }

    [Fact]
    public void DiscardingAFinishedBarAsksToFinishInstead()
    {
        do Sit();
        while (!Lay(Finished + "K9"));
        // The turn still passes to seat 1, but a message asks for the tile to go to the centre
        // instead, and no win screen opens.
        Do("discard 19");
        Assert.Equal("Oyunu bitirmek için taşı ortaya atmalısınız.", t.game.txtMessage.text);
        Assert.Equal(1, State.GetTurn());
        Assert.False(t.game.winScreen.activeSelf);
    }

    [Fact]
    public void ADiscardedOkeyShowsItsFaceAndIsLoggedToTheConsole()
    {
        do Sit();
        while (!Lay(t.game.joker + Loose[2..]));
        Tile okey = t.game.joker;
        Do("discard 0");
        Assert.Contains("Player 0 attığı taş " + okey, t.game.txtConsole.text);
        Assert.Equal(okey, TileIn(t.player.myDiscardSlot));
        // The discard slot's sprite is named after the okey's plain face, its value and colour
        // without the joker flag.
        Assert.Equal(new Tile(okey.GetValue(), okey.GetColor()).GetTileName(), t.player.myDiscardSlot.transform.GetChild(0).GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void DragsThatDoNotApplyLeaveTheTilesWhereTheyWere()
    {
        Sit();
        int empty = FirstEmpty, full = FirstFull;
        // The player already holds 15 at the start, so the draw puts nothing in the empty slot and
        // the hand stays at 15.
        Do($"draw {empty}");
        Assert.Null(Bar(empty));
        Assert.Equal(15, Hand.Count);
        GameObject tile = t.slots[full].transform.GetChild(0).gameObject;
        // Dropping a bar tile on an opponent's discard slot, then on nothing, returns it to its
        // slot at full scale and leaves that discard slot empty.
        Engine.Drag(tile, t.discardSlots[2]);
        Engine.Drag(tile, null);
        Engine.Frame(0);
        Assert.NotNull(Bar(full));
        Assert.Equal(1, tile.transform.localScale.x);
        Assert.Null(TileIn(t.discardSlots[2]));
        Do($"discard {full}");
        Do("wait 14");
        GameObject hidden = t.endSlot.transform.GetChild(0).gameObject;
        // Dragging the hidden centre tile to an opponent's slot leaves it in the end slot,
        // transparent, and the hand at 14.
        Engine.Drag(hidden, t.discardSlots[2]);
        Assert.Equal(t.endSlot.transform, hidden.transform.parent);
        Assert.Equal(0, hidden.GetComponent<Image>().color.a);
        Assert.Equal(14, Hand.Count);
    }

    [Fact]
    public void TheWinCheckGroupsTheBarIntoSeriesPairsAndFreeTiles()
    {
        // Lay's gaps set the groups, and a group of four such as K5 K5 M6 M6 counts as two pairs,
        // so seven pairs win.
        Sit();
        while (!Lay("K1 K1 - M2 M2 - T3 T3 - S4 S4 - K5 K5 M6 M6 - T7 T7")) Sit();
        Assert.True(t.player.PlayerWinControl());
        while (!Lay("K1 M1 - M2 M2 - T3 T3 - S4 S4 - K5 K5 M6 M6 - T7 T7")) Sit();
        Assert.False(t.player.PlayerWinControl());
        while (!Lay(Finished)) Sit();
        Assert.True(t.player.PlayerWinControl());
        while (!Lay("K1 K2 K4 - M1 M2 M3 - T1 T2 T3 T4 - - S5 S6 S7 S8")) Sit();
        Assert.False(t.player.PlayerWinControl());
    }
}
