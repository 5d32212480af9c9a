/*
 * Tests the okey rules and bots: GameState's deal, turn order and refusals, SmartOkeyBot's runs,
 * sets, joker use and pairs, HandComparator's ranking, Hand.IsFinished, one PlayerAI turn and a
 * two-game Simulation. Tiles are written as short names that T and Tiles parse. Place and Deal
 * rearrange a random deal so a seat holds chosen tiles while every tile count stays as dealt, and
 * they retry with fresh deals when a deal cannot supply those tiles. TableTests reuses T, Tiles
 * and Place.
 */
using System.Text.RegularExpressions;
using Okey.Business;
using Okey.Business.simulation;
using Xunit;

// The table's tests share the stand-in's scene, so none run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests
{
    /// <summary>"K5" is a red 5 (S black, K red, M blue, T orange); "*K5" a joker, "JK5" a false joker.</summary>
    public static Tile T(string s)
    {
        // The prefix is stripped so that s[0] is the colour letter and the rest is the value. For
        // example, "JM6" gives falseJoker true, colour index 2 and value 6.
        bool joker = s[0] == '*', falseJoker = s[0] == 'J';
        s = joker || falseJoker ? s.Substring(1) : s;
        return new Tile(int.Parse(s.Substring(1)), (Color)"SKMT".IndexOf(s[0]), falseJoker, joker);
    }

    /// <summary>
    /// Names must be separated by exactly one space; an empty name makes T fail on s[0].
    /// </summary>
    public static List<Tile> Tiles(string s) => s.Split(' ').Select(T).ToList();

    /// <summary>
    /// Puts these tiles in the list from index at on, each swapped with a copy from where the deal put it (further on
    /// in the list, the centre or an opponent's hand; the player's hand only when it is the list), so each tile stays
    /// in play as often as a real deal has it and every hand keeps its count. False when the deal holds no such copy:
    /// the tile is a plain copy of the okey (the deal makes both as jokers), or its copies are the face-up tile, in the
    /// player's hand or already put.
    /// </summary>
    public static bool Place(GameState state, List<Tile> list, int at, List<Tile> tiles)
    {
        foreach (Tile tile in tiles)
        {
            // Lists are searched in order: the target list, then the opponents' hands (seat 0
            // skipped), then the centre. Distinct keeps the first of two equal references, so the
            // target stays first when it is seat 1's hand or the centre.
            var lists = state.GetPlayerTiles().Skip(1).Append(state.GetTiles()).Prepend(list).Distinct();
            // In the target list only indices from at on count, so tiles already placed are not
            // taken back. With no match, FirstOrDefault yields the default tuple, whose list is
            // null.
            var from = lists.SelectMany(l => l.Select((x, i) => (l, i)).Skip(l == list ? at : 0)).FirstOrDefault(p => p.l[p.i].Equals(tile));
            if (from.l == null) return false;
            (from.l[from.i], list[at]) = (list[at], from.l[from.i]);
            at++;
        }
        return true;
    }

    static string Names(IEnumerable<Tile> tiles) => string.Join(" ", tiles);

    /// <summary>
    /// xUnit builds a new instance for each test, so these fields are fresh in every test; *S3 is
    /// the fixed okey that the bot tests pass in.
    /// </summary>
    readonly SmartOkeyBot bot = new SmartOkeyBot();
    readonly Tile joker = T("*S3");

    [Fact]
    public void TheDealGivesFourHandsFromThe106Tiles()
    {
        var state = new GameState();
        var hands = state.GetPlayerTiles();
        // Seat 0 gets the extra tile and opens by discarding without a draw.
        Assert.Equal(new[] { 15, 14, 14, 14 }, hands.Select(h => h.Count));
        var all = hands.SelectMany(h => h).Concat(state.GetTiles()).Append(state.GetFaceUpTile()).ToList();
        // 15 + 14 + 14 + 14 = 57 in hands plus the face-up tile leaves 48 in the centre, which the
        // PlayerAI tests also expect.
        Assert.Equal(106, all.Count);
        Assert.Equal(2, all.Count(t => t.Equals(state.GetJoker())));
        Assert.Equal(2, all.Count(t => t.Equals(state.GetFalseJoker())));
        Assert.Equal(2, all.Count(t => t.Equals(state.GetFaceUpTile())));
        // The okey is the face-up tile's colour one value higher, wrapping 13 to 1; the false
        // joker takes the same face (M5 gives M6).
        Assert.Equal("*K1", Tile.JokerFromFaceUpTile(T("K13")).ToString());
        Assert.Equal("JM6", Tile.FalseJokerFromFaceUpTile(T("M5")).ToString());
        state.CheckValid();

        // The drawn tile plus an extra K1 no longer match the deal, so CheckValid must throw.
        // Assert.Throws needs exactly Exception, not a subclass.
        hands[1].Add(state.DrawFromCenterTiles(1));
        hands[1].Add(T("K1"));
        Assert.Throws<Exception>(() => state.CheckValid());
    }

    [Fact]
    public void DrawingAndDiscardingFollowTheTurnOrder()
    {
        var state = new GameState();
        Tile first = state.GetPlayerTiles()[0][0];
        // Seat 0 holds 15 tiles, so it discards without drawing and the turn passes to seat 1.
        state.DiscardTile(0, first);
        Assert.Equal(1, state.GetTurn());
        Assert.Same(first, state.TopDiscardedTileOfPlayer(0));

        Tile center = state.TopCenterTile();
        Assert.Same(center, state.DrawFromCenterTiles(1));
        // The draw takes the top centre tile, 48 − 1 = 47, and the turn stays with seat 1 until it
        // discards.
        Assert.Equal(47, state.GetTilesCount());
        Assert.Equal(1, state.GetTurn());
        state.DiscardTile(1, center);

        // Seat 2 takes seat 1's discard, which empties seat 1's pile, so its top becomes null.
        Assert.Same(center, state.DrawFromDiscardedTiles(2));
        Assert.Null(state.TopDiscardedTileOfPlayer(1));
        Assert.Contains(center, state.GetPlayerTiles()[2]);
        state.DiscardTile(2, center);
        state.DrawFromCenterTiles(3);
        state.DiscardTile(3, state.GetPlayerTiles()[3][0]);
        // After seat 3 the turn wraps back to 0, and seat 0's previous player is 3.
        Assert.Equal(0, state.GetTurn());
        Assert.Equal(3, OkeyUtil.previousPlayer(0));

        state.DrawFromCenterTiles(0);
        state.DiscardTile(0, state.GetPlayerTiles()[0][0]);
        Assert.Same(first, state.TopDiscardedTileForPlayer(0));
    }

    [Fact]
    public void DrawingAndDiscardingRefuseWhatIsNotThere()
    {
        var state = new GameState();
        // Seat 1's pile is empty at the start and no K99 exists, so both calls throw. The checks
        // below show that the failed calls left the turn and seat 0's 15 tiles as they were.
        Assert.Throws<Exception>(() => state.DrawFromDiscardedTiles(1));
        Assert.Throws<Exception>(() => state.DiscardTile(0, T("K99")));
        Assert.Equal(0, state.GetTurn());
        Assert.Equal(15, state.GetPlayerTiles()[0].Count);
        state.GetTiles().Clear();
        // An emptied centre makes TopCenterTile null and makes any draw throw.
        Assert.Null(state.TopCenterTile());
        Assert.Throws<Exception>(() => state.DrawFromCenterTiles(0));
    }

    [Fact]
    public void RunsGoFrom12Through13To1ButNotOn()
    {
        // 1 may follow 13 but 2 may not follow 1. Only the longest run is listed, not its
        // sub-runs, and the duplicate M5 is used once.
        Assert.Equal(new[] { "K12 K13 K1" }, bot.FindAllRuns(joker, Tiles("K12 K13 K1 K2 M4")).Select(Names));
        Assert.Empty(bot.FindAllRuns(joker, Tiles("K13 K1 K2")));
        Assert.Equal(new[] { "M4 M5 M6 M7" }, bot.FindAllRuns(joker, Tiles("M6 M4 M7 M5 M5")).Select(Names));
    }

    [Fact]
    public void SetsTakeDifferentColoursAndTheJoker()
    {
        var sets = bot.FindAllSeries(joker, Tiles("K7 M7 T7 S7")).Select(Names).ToList();
        // Four sevens give five sets: the four-colour set and the four ways to leave one colour
        // out.
        Assert.Equal(5, sets.Count);
        Assert.Equal(4, sets.Count(s => s.Split(' ').Length == 3));
        // Two K7s cannot share a set; the joker supplies the third colour and is listed first.
        Assert.Equal(new[] { "*S3 K7 M7" }, bot.FindAllSeries(joker, Tiles("K7 M7 K7 *S3")).Select(Names));
        Assert.Empty(bot.FindAllSeries(joker, Tiles("K7 M7 K7")));
    }

    [Fact]
    public void InPlayerModeTheJokerFillsAGapInARun()
    {
        // In player mode the joker stands for the missing K6 and nothing stays free. With false on
        // the last line, all three tiles stay free.
        Hand hand = bot.Play(joker, Tiles("K5 K7 *S3"), true);
        Assert.Equal("K5 *S3 K7", Names(hand.GetSeries().Single()));
        Assert.Empty(hand.GetFreeTiles());
        // Here the joker stands for K7; in the next call it extends the run downward and comes
        // first.
        Assert.Equal("K5 K6 *S3 K8", Names(bot.Play(joker, Tiles("K5 K6 K8 *S3"), true).GetSeries().Single()));
        Assert.Equal("*S3 K5 K6", Names(bot.Play(joker, Tiles("K5 K6 *S3"), true).GetSeries().Single()));
        Assert.Equal(3, bot.Play(joker, Tiles("K5 K7 *S3"), false).GetFreeTiles().Count);
    }

    [Fact]
    public void EveryGroupingHoldsEachTileOnce()
    {
        List<Tile> tiles = Tiles("*M4 K1 K11 K13 K13 K3 K7 S4 S5 T1 T12 T13 T4 T7 T8");
        Hand hand = bot.Play(T("*M4"), tiles, true);
        // Sorting both sides by name checks that series plus free tiles are a permutation of the
        // input: no tile is lost or used twice, including the joker and both K13s.
        Assert.Equal(Names(tiles.OrderBy(x => x.ToString())), Names(hand.GetSeries().SelectMany(x => x).Concat(hand.GetFreeTiles()).OrderBy(x => x.ToString())));
    }

    [Fact]
    public void FourPairsTurnTheBotToPairs()
    {
        // With four pairs the bot reports pairs and leaves even the run K10 K11 K12 free. With
        // three pairs it drops pairs and groups the run.
        Hand hand = bot.Play(joker, Tiles("K5 K5 M2 M2 T9 T9 S1 S1 K10 K11 K12"), false);
        Assert.Equal("<K5, K5> <M2, M2> <T9, T9> <S1, S1>", string.Join(" ", hand.GetPairs()));
        Assert.Equal("K10 K11 K12", Names(hand.GetFreeTiles()));
        Assert.Contains("<K5, K5>, <M2, M2>", hand.ToString());

        hand = bot.Play(joker, Tiles("K5 K5 M2 M2 T9 T9 K10 K11 K12"), false);
        Assert.Empty(hand.GetPairs());
        Assert.Equal("K10 K11 K12", Names(hand.GetSeries().Single()));
    }

    /// <summary>
    /// The first string is the free tiles; each further string is one series.
    /// </summary>
    static Hand Hand(string free, params string[] series)
    {
        var hand = new Hand();
        hand.GetFreeTiles().AddRange(Tiles(free));
        foreach (string serie in series) hand.AddSerie(Tiles(serie));
        return hand;
    }

    [Fact]
    public void HandsRankByFreeTilesThenByJokers()
    {
        var comparator = new HandComparator(joker);
        // One free tile sorts before two whatever the series hold. With equal free tiles, the hand
        // whose series uses the joker sorts first, and colours alone give 0.
        Assert.True(comparator.Compare(Hand("K1", "M1 M2 M3"), Hand("K1 K9", "M1 M2")) < 0);
        Assert.True(comparator.Compare(Hand("K1 K9", "M1 M2"), Hand("K1", "M1 M2 M3")) > 0);
        Assert.True(comparator.Compare(Hand("K1", "M1 *S3 M3"), Hand("K1", "M1 M2 M3")) < 0);
        Assert.True(comparator.Compare(Hand("K1", "M1 M2 M3"), Hand("K1", "M1 *S3 M3")) > 0);
        Assert.Equal(0, comparator.Compare(Hand("K1", "M1 M2 M3"), Hand("T1", "S1 S2 S3")));
    }

    [Fact]
    public void AHandIsFinishedWith14TilesGroupedAndOneFree()
    {
        // A finished hand has 14 grouped tiles (3 + 3 + 4 + 4) and exactly one free tile. Two free
        // tiles, or 13 grouped plus one free, do not finish.
        Assert.True(Hand("K9", "K1 K2 K3", "M1 M2 M3", "T1 T2 T3 T4", "S5 S6 S7 S8").IsFinished());
        Assert.False(Hand("K9 K11", "K1 K2 K3", "M1 M2 M3", "T1 T2 T3", "S5 S6 S7 S8").IsFinished());
        Assert.False(Hand("K9", "K1 K2 K3", "M1 M2 M3", "T1 T2 T3", "S5 S6 S7 S8").IsFinished());
    }

    /// <summary>
    /// Fourteen tiles of which no three form a run or a set: the runs step by 3, and no value
    /// appears in more than two colours.
    /// </summary>
    const string Scattered = "K1 K4 K7 K10 K13 M2 M5 M8 M11 T3 T6 T9 T12 S2";

    static GameState Deal(int seat, string hand)
    {
        // Whether Place finds a copy depends on each random deal's okey and face-up tile, so new
        // deals are made until it succeeds.
        GameState state;
        do state = new GameState();
        while (!Place(state, state.GetPlayerTiles()[seat], 0, Tiles(hand)));
        return state;
    }

    [Fact]
    public void ABotWith15TilesOnlyDiscards()
    {
        // With 15 tiles the bot only discards: it keeps 14, the centre stays at 48 and the turn
        // passes to 1.
        GameState state = Deal(0, Scattered + " S9");
        new PlayerAI { index = 0 }.PlaySimulation(state);
        Assert.Equal(14, state.GetPlayerTiles()[0].Count);
        Assert.Equal("K1", state.TopDiscardedTileOfPlayer(0).ToString());
        Assert.Equal(48, state.GetTilesCount());
        Assert.Equal(1, state.GetTurn());
    }

    [Fact]
    public void ABotWith14TilesDrawsThenDiscards()
    {
        GameState state = Deal(1, Scattered);
        state.DiscardTile(0, state.GetPlayerTiles()[0][0]);
        new PlayerAI { index = 1 }.PlaySimulation(state);
        Assert.Equal(14, state.GetPlayerTiles()[1].Count);
        Assert.Single(state.GetDiscardedTiles()[1]);
        // Exactly one draw happened, either from the centre (48 to 47) or from seat 0's single
        // discard (1 to 0), so the two decreases sum to 1.
        Assert.Equal(1, (48 - state.GetTilesCount()) + (1 - state.GetDiscardedTiles()[0].Count));
        Assert.Equal(2, state.GetTurn());
        state.CheckValid();
    }

    [Fact]
    public void ABotWithAFinishedHandEndsTheGame()
    {
        GameState state = Deal(0, "K1 K2 K3 M1 M2 M3 T1 T2 T3 T4 S5 S6 S7 S8 K9");
        // A finished hand ends the turn with GameFinishedException, which carries the grouped hand
        // and the seat.
        var e = Assert.Throws<GameFinishedException>(() => new PlayerAI { index = 0 }.PlaySimulation(state));
        Assert.True(e.getHand().IsFinished());
        Assert.Equal("K9", e.getHand().GetFreeTiles().Single().ToString());
        Assert.Equal(0, e.getPlayerIndex());
    }

    [Fact]
    public void ABotKeepsItsJoker()
    {
        GameState state;
        // Deals are redone until the okey is the black 13, so that *S13 really is the joker; the
        // bot must then discard a K1 and keep the joker.
        do state = Deal(0, "*S13 K1 K1 K4 K7 K10 K13 M2 M5 M8 M11 T3 T6 T9 T12");
        while (!state.GetJoker().Equals(T("*S13")));
        new PlayerAI { index = 0 }.PlaySimulation(state);
        Assert.Equal("K1", state.TopDiscardedTileOfPlayer(0).ToString());
        Assert.Contains(T("*S13"), state.GetPlayerTiles()[0]);
    }

    [Fact]
    public void TheSimulationReportsHowEachGameEnded()
    {
        Simulation simulation = Scenes.Simulation(2);
        // Each of the two games ends once, by a win or an empty centre, and leaves one matching
        // line in the message text.
        Assert.Equal(2, simulation.gameFinished + simulation.noMoreTiles);
        Assert.Equal(2, Regex.Matches(simulation.message.text, @"Oyun Bitti,  \[ \d+ \] Kazanan Player \d .*\n Eli :|Taş kalmadı").Count);
    }
}
