/*
 * Drives the local human seat in an okey table: it charges the room's join fee, lays the dealt
 * tiles out on the bar, and handles drawing, discarding and checking the bar for a win. Awake
 * collects the bar slots and takes the fee. Start asks the bot logic to arrange the dealt tiles
 * into a Hand and places them slot by slot. After each human discard, a coroutine runs the three
 * computer seats in turn, then re-enables the turn timer. The win check reads groups back from the
 * bar's slot children rather than from the stored hand, so tile layout and grouping depend on each
 * other.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Okey.Business.util;
using System.Linq;
using Okey.Business;
using Okey.Business.simulation;
using Color = Okey.Business.Color;

public class Player : MonoBehaviour {

    public GameObject playerBar;
    /// <summary>
    /// Filled in Awake from the bar's child objects in hierarchy order; slot indexes 0 to 13 form
    /// the first row and 14 onward the second, as BarCreateUI assumes.
    /// </summary>
    public List<GameObject> playerSlots;
    /// <summary>
    /// Re-read from the game state after every draw or discard, with names refreshed alongside it.
    /// </summary>
    public List<Tile> myTiles;
    public GameObject myDiscardSlot;
    public GameObject myGetSlot;
    public int myIndex;
    /// <summary>
    /// Holds the bot's arrangement after Start, then is replaced by the hand rebuilt from the bar
    /// in PlayerWinControl.
    /// </summary>
    private Hand myHand;
    private Game game;
    private SmartOkeyBot logic;

    /// <summary>
    /// True while PlayAuto is between its start and its final discard.
    /// </summary>
    public bool playAuto;

    public List<string> names = new List<string>();

    private float animationTime = 1;

	// Use this for initialization
    void Awake()
    {
        game = GameObject.FindWithTag("Game").GetComponent<Game>();
        logic = new SmartOkeyBot();
        foreach (Transform item in playerBar.transform)
        {
            playerSlots.Add(item.gameObject);
        }

        // The room index from the profile selects both the turn time and the join cost, so both
        // arrays must be indexed the same way.
        game.playerTime = game.roomTimes[PlayerProfile.PlayerRoom];

        int newPlayerCash = PlayerProfile.PlayerCash - game.roomMoneyValuesForJoin[PlayerProfile.PlayerRoom];

        // When the fee exceeds the balance, only the message box is shown and the cash is left
        // unchanged; nothing here stops the seat from being used.
        if (newPlayerCash < 0)
        {
            game.messageBox.SetActive(true);
            game.txtMessageBox.text = "Bu masaya oturmak için paranız yetmiyor.";
        }
        else
        {
            PlayerProfile.SetPlayerCash(newPlayerCash);
        }
    }

    void Start()
    {
        myTiles = game.gameState.GetPlayerTiles()[myIndex];
        // The bot arranges the dealt tiles into series, pairs and free tiles; a null result
        // reloads the current scene and deals again.
        myHand = logic.Play(game.joker, myTiles, true);

        if (myHand == null)
        {
            Application.LoadLevel(Application.loadedLevel);
        }
        BarCreateUI(myHand);

        FillNames();
	}


    /// <summary>
    /// Credits the room's prize and fills in the win screen. Example: a prize of 500 and a join
    /// cost of 100 give a rate of 5; a joker win credits 1000 and the rate reads "5 Katı x 2".
    /// </summary>
    public void PlayerWinAndMoneyEarn(bool WinWithJoker)
    {
        game.isGameFinished = true;
        int winScreenShowCash = game.roomMoneyValuesForEarn[PlayerProfile.PlayerRoom];
        int earnedCash = winScreenShowCash;
        if (WinWithJoker)
        {
            earnedCash = winScreenShowCash * 2;
        }

        int rate = winScreenShowCash / game.roomMoneyValuesForJoin[PlayerProfile.PlayerRoom];


        PlayerProfile.SetPlayerCash(PlayerProfile.PlayerCash + earnedCash);

        GameWinLoseScreen screen = game.winScreen.GetComponent<GameWinLoseScreen>();

        screen.btnClose.SetActive(false);
        game.winScreen.SetActive(true);
        screen.playerAvatar.sprite = game.spriteLibrary.avatars[PlayerProfile.PlayerAvatar];
        screen.txtPlayerName.text = PlayerProfile.PlayerName;
        screen.txtRate.text = rate + " Katı";
        screen.txtTotalCash.text = "$" + PlayerProfile.PlayerCash;

        if (WinWithJoker)
        {
            screen.txtRate.text += " x 2";
        }

        // The animation counts only the base prize, with " x 2" appended, while the total shown
        // already includes the doubled amount.
        StartCoroutine(PlayerWinAnimation(screen, winScreenShowCash, WinWithJoker));
    }

    /// <summary>
    /// Counts the displayed amount up from 0 to cash one step per wait. Each WaitForSeconds lasts
    /// at least one frame, so a prize of 500 takes roughly 500 frames. The close button stays
    /// hidden until the count ends.
    /// </summary>
    public IEnumerator PlayerWinAnimation(GameWinLoseScreen winscreen, int cash, bool WinWithJoker)
    {
        for (int j = 0; j <= cash; j++)
        {
            yield return new WaitForSeconds(0.001f);
            winscreen.txtWinLoseCash.text = "$" + j.ToString();
            if (WinWithJoker)
            {
                winscreen.txtWinLoseCash.text += " x 2";
            }
        }

        winscreen.btnClose.SetActive(true);
    }

    void FillNames()
    {
        names.Clear();
        foreach (Tile item in myTiles)
        {
            names.Add(item.GetTileName());
        }
    }

    List<Tile> TestTiles()
    {
        List<Tile> Tiles = new List<Tile>();

        Tiles.Add(new Tile(3, Color.RED, false, false));
        Tiles.Add(new Tile(4, Color.RED, false, false));
        Tiles.Add(new Tile(5, Color.RED, false, false));


        Tiles.Add(new Tile(8, Color.BLUE, false, false));
        Tiles.Add(new Tile(9, Color.BLUE, false, false));
        Tiles.Add(new Tile(10, Color.BLUE, false, false));

        Tiles.Add(new Tile(4, Color.ORANGE, false, false));
        Tiles.Add(new Tile(6, Color.ORANGE, false, false));
        Tiles.Add(new Tile(7, Color.ORANGE, false, false));
        Tiles.Add(new Tile(8, Color.ORANGE, false, false));

        Tiles.Add(new Tile(5, Color.BLACK, false, false));
        Tiles.Add(new Tile(5, Color.BLUE, false, false));
        Tiles.Add(new Tile(5, Color.ORANGE, false, false));
        Tiles.Add(new Tile(6, Color.BLACK, false, false));
        Tiles.Add(game.gameState.GetJoker());

        return Tiles;
    }

    /// <summary>
    /// Rebuilds tile groups from the bar. Consecutive filled slots form one group, and a group
    /// closes at an empty slot, at the middle slot (end of the first row) or at the last slot.
    /// Example: filled slots 0 to 2 and an empty slot 3 give a group of three tiles, so a row break
    /// also splits a run.
    /// </summary>
    public List<List<Tile>> GetPlayerBarSlots()
    {
        List<List<Tile>> sameSeries = new List<List<Tile>>();
        List<Tile> list = new List<Tile>();
        int j = 0;
        foreach (GameObject slot in playerSlots)
        {
            // j is 1-based here, so j == Count / 2 means the current slot is the last one of the
            // first row.
            j++;
            if (slot.transform.childCount > 0)
            {
                PlayerTile pt = slot.transform.GetChild(0).GetComponent<PlayerTile>();
                list.Add(new Tile(pt.value, pt.color, pt.falseJoker, pt.joker));
            }
            if (slot.transform.childCount == 0 || j == playerSlots.Count || j == playerSlots.Count / 2)
            {
                if (list.Count > 0)
                {
                    sameSeries.Add(list);
                    list = new List<Tile>();
                }
            }
        }

        return sameSeries;
    }


    /// <summary>
    /// Classifies each bar group. A single tile is free. Two tiles become a pair only if FindPairs
    /// finds one; otherwise both are free. Three or more count as a series only if some found
    /// series uses every tile of the group; otherwise all are free. The face-up tile is then added
    /// as a free tile before the finish check.
    /// </summary>
    public bool PlayerWinControl()
    {
        List<List<Tile>> sameSeries = GetPlayerBarSlots();

        myHand = new Hand();

        foreach (List<Tile> tiles in sameSeries)
        {
            if (tiles.Count == 1)
            {
                myHand.GetFreeTiles().Add(tiles[0]);
            }

            if (tiles.Count == 2)
            {
                List<Pair> pairs = logic.FindPairs(game.joker, tiles);
                if (pairs.Count > 0)
                {
                    myHand.GetPairs().AddLast(new Pair(tiles[0], tiles[1]));
                } else
                {
                    foreach (Tile item in tiles)
                    {
                        myHand.GetFreeTiles().Add(item);
                    }
                }
            }

            if (tiles.Count > 2)
            {
                List<List<Tile>> series = logic.FindAllSeries(game.joker, tiles)
                    .Where(p => p.Count == tiles.Count).ToList();
                if (series.Count() > 0)
                {
                    myHand.AddSerie(tiles);
                } else
                {
                    foreach (Tile item in tiles)
                    {
                        myHand.GetFreeTiles().Add(item);
                    }
                }
            }

        }

        myHand.GetFreeTiles().Add(game.gameState.GetFaceUpTile());
        Debug.Log(myHand.IsFinished());
        return myHand.IsFinished();
    }

    /// <summary>
    /// Places the hand on the bar, using j as the next slot index. Series come first, each followed
    /// by one skipped slot so GetPlayerBarSlots reads them as separate groups. A group that does
    /// not fit in what is left of the first row moves to slot 14. Example: with j = 12 and a series
    /// of 4, 14 - 12 = 2 &lt; 4, so it starts at 14.
    /// </summary>
    void BarCreateUI(Hand hand)
    {
        if (hand != null)
        {
            int j = 0;
            foreach (List<Tile> serie in hand.GetSeries())
            {
                if (14 - j < serie.Count)
                {
                    j = 14;
                }

                foreach (Tile tile in serie)
                {
                    TileCreateUI(ref j, tile);
                }
                j++;
            }

            // When the hand has pairs, placement restarts from slot 0.
            if (hand.GetPairs().Count > 0)
            {
                j = 0;
            }

            foreach (Pair pair in hand.GetPairs())
            {
                List<List<Tile>> pairList = new List<List<Tile>>();
                pairList.Add(new List<Tile> { pair.getTile1(), pair.getTile2() });
                foreach (List<Tile> serie in pairList)
                {
                    if (14 - j < serie.Count)
                    {
                        j = 14;
                    }

                    foreach (Tile tile in serie)
                    {
                        TileCreateUI(ref j, tile);
                    }
                    j++;
                }
            }

            // Free tiles are grouped by the order of the Color enum and sorted by value within
            // each colour.
            List<Tile> freeTilesOrderly = new List<Tile>();
            if (hand.GetFreeTiles().Count >= 1)
            {
                foreach (Color item in Enum.GetValues(typeof(Color)).Cast<Color>())
                {
                    List<Tile> tilesByColor = SmartOkeyBot.FilterByColor(item, hand.GetFreeTiles());
                    freeTilesOrderly.AddRange(tilesByColor.OrderBy(p => p.value));
                }
            }



            if (freeTilesOrderly.Count >= 14)
            {
                j = 0;
            }

            int remainingFreeTiles = freeTilesOrderly.Count;
            foreach (Tile tile in freeTilesOrderly)
            {
                // At the first free tile that would not fit in the rest of a partly used first
                // row, placement jumps to the second row. Example: j = 10 with 6 tiles left moves
                // to slot 14.
                if ((14 - j) < remainingFreeTiles && j < 14 && j != 0)
                {
                    j = 14;
                }
                TileCreateUI(ref j, tile);
                remainingFreeTiles--;
            }
        }
        else
        {
            Debug.Log("El boş dönüyor. Kontrol et.");
        }
    }

    /// <summary>
    /// Creates one tile object in the given slot and advances the caller's index through ref. The
    /// sprite is looked up by the tile's name position in tileNames, so tileNames and tileSprites
    /// must be parallel arrays.
    /// </summary>
    void TileCreateUI(ref int slot, Tile tile)
    {
        GameObject go = Instantiate(game.tilePrefab);
        go.transform.SetParent(playerSlots[slot].transform);


        go.GetComponent<Image>().sprite = game.tileSprites[Array.IndexOf(game.tileNames, tile.GetTileName())];
        PlayerTile pt = go.GetComponent<PlayerTile>();
        pt.color = tile.GetColor();
        pt.value = tile.GetValue();
        pt.falseJoker = tile.IsFalseJoker();
        pt.joker = tile.IsJoker();

        ++slot;
    }


    /// <summary>
    /// Runs one computer seat's move, but only when it is not the human's turn. It returns true
    /// when the game ends, either because a seat finished or because the draw pile is empty, and
    /// false otherwise. A finish is reported only after confirming the winning hand really is
    /// finished.
    /// </summary>
    private bool PlayAI(int i)
    {
        int turn = game.gameState.GetTurn();
        if (turn != myIndex)
        {
            try
            {
                game.players[i].Play(game.gameState);
                game.numMoves++;
                game.txtTileCount.text = game.gameState.GetTilesCount().ToString();
                game.gameState.CheckValid();
            }
            catch (GameFinishedException e)
            {
                if (!e.getHand().IsFinished())
                {
                    throw new Exception("Hand is not finished. Check your implementation : " + e.getHand());
                }
                
                game.handleGameFinished(game.players[i].myName.text, e.getHand());
                game.gameFinished++;
                Debug.Log(game.gameFinished + " / " + game.noMoreTiles);
                return true;
            }

            if (game.gameState.GetTiles().Count <= 0)
            {
                game.handleNoMoreTilesLeft();
                game.noMoreTiles++;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Draws from the pile in the game state, then shows the drawn tile in the given bar slot and
    /// turns on that slot's grid layout so the tile snaps into place.
    /// </summary>
    public void DrawFromCenter(GameObject slot)
    {
        Tile selectedTile = game.gameState.DrawFromCenterTiles(myIndex);
        myTiles = game.gameState.GetPlayerTiles()[myIndex];
        FillNames();

        GameObject drawTile = game.GetTileGameObject(selectedTile, slot.transform);
        drawTile.transform.parent.GetComponent<GridLayoutGroup>().enabled = true;
        game.txtTileCount.text = game.gameState.GetTilesCount().ToString();
    }

    public void DrawFromDiscarded()
    {
        game.gameState.DrawFromDiscardedTiles(myIndex);
        myTiles = game.gameState.GetPlayerTiles()[myIndex];
        FillNames();
    }

    /// <summary>
    /// Acts only on the human's turn. It discards the tile's value, colour and joker flags through
    /// the game state, refreshes the local tile list, checks the bar for a win, and then hands
    /// control to the computer seats after 2 seconds each.
    /// </summary>
    public void Play(PlayerTile playerTile)
    {
        

        int turn = game.gameState.GetTurn();
        if (turn == myIndex)
        {
            Tile tile = new Tile(playerTile.value, playerTile.color, playerTile.falseJoker, playerTile.joker);
            game.gameState.DiscardTile(myIndex, tile);
            myTiles = game.gameState.GetPlayerTiles()[myIndex];
            FillNames();

            game.numMoves++;
            game.txtTileCount.text = game.gameState.GetTilesCount().ToString();

            // The win check runs on the bar after the discard, and a winning layout only posts a
            // message; the game is not ended here.
            if (PlayerWinControl())
            {
                game.txtMessage.text = "Oyunu bitirmek için taşı ortaya atmalısınız.";
            }

            StartCoroutine(PlayAI(2f));
        }
    }

    /// <summary>
    /// Plays a turn for the human. With 14 tiles on the player's turn, it first draws into the
    /// first empty slot. After a delay, it animates the tile in the last filled slot to the discard
    /// slot and discards it through Play.
    /// </summary>
    public IEnumerator PlayAuto()
    {
        playAuto = true;
        if (myTiles.Count == 14 && game.gameState.GetTurn() == myIndex)
        {
            AudioSource.PlayClipAtPoint(game.tile1Sound, transform.position);
            GameObject firstEmptySlot =
                playerSlots.Where(p => p.transform.childCount == 0).First();

            DrawFromCenter(firstEmptySlot);
        }

        yield return new WaitForSeconds(animationTime);



        AudioSource.PlayClipAtPoint(game.tile2Sound, transform.position);

        {
           
            GameObject lastSlot =
                playerSlots.Where(p => p.transform.childCount > 0).Last();

            // The grid layout is switched off so it does not hold the tile in place while the
            // tween moves it.
            lastSlot.GetComponent<GridLayoutGroup>().enabled = false;

            PlayerTile playerTile = lastSlot.transform.GetChild(0).GetComponent<PlayerTile>();
            Slot slot = myDiscardSlot.GetComponent<Slot>();

            iTween.MoveTo(playerTile.gameObject, myDiscardSlot.transform.position, animationTime);
            yield return new WaitForSeconds(animationTime);
            // A tile already in the discard slot is destroyed before the new one is parented
            // there.
            if (slot.item != null)
            {
                Destroy(slot.item);
            }
            playerTile.gameObject.transform.SetParent(myDiscardSlot.transform);
            playerTile.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

            Play(playerTile);
            lastSlot.GetComponent<GridLayoutGroup>().enabled = true;

            playAuto = false;
        }
    }

    /// <summary>
    /// Runs seats 0, 1 and 2 in order, each highlighted during its move with a wait before and
    /// after. The chain stops as soon as a move ends the game. The timer is re-enabled only after
    /// seat 2 has moved.
    /// </summary>
    private IEnumerator PlayAI(float second)
    {
        bool gameFinished = game.isGameFinished;

            if (!gameFinished)
            {
                game.players[0].GetComponent<Image>().sprite = game.players[0].PlayerActiveImage;
                yield return new WaitForSeconds(second);
                gameFinished = PlayAI(0);
                yield return new WaitForSeconds(second);
                game.players[0].GetComponent<Image>().sprite = game.players[0].PlayerPassiveImage;
            }
            
            if (!gameFinished)
            {
                game.players[1].GetComponent<Image>().sprite = game.players[1].PlayerActiveImage;
                yield return new WaitForSeconds(second);
                gameFinished = PlayAI(1);
                yield return new WaitForSeconds(second);
                game.players[1].GetComponent<Image>().sprite = game.players[1].PlayerPassiveImage;
            }
            
            if (!gameFinished)
            {
                game.players[2].GetComponent<Image>().sprite = game.players[2].PlayerActiveImage;
                yield return new WaitForSeconds(second);
                gameFinished = PlayAI(2);
                yield return new WaitForSeconds(second);
                game.players[2].GetComponent<Image>().sprite = game.players[2].PlayerPassiveImage;
                game.timerObject.SetActive(true);
                game.timerEnabled = true;
            }
    }
}
