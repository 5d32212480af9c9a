/*
 * On Start, runs gameCount simulated games of four AI players. Each game loops over the players in
 * order until one finishes or the draw pile runs out. Every move goes through TestPlayAI, which
 * lets a player act on the shared GameState, counts the move and validates the state. A finishing
 * hand arrives as a GameFinishedException. Both kinds of ending are appended to the UI message
 * text and logged, while gameFinished and noMoreTiles accumulate across games.
 */
using Okey.Business;
using Okey.Business.simulation;
using Okey.Business.util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Simulation : MonoBehaviour {
    public int gameFinished = 0;
    public int noMoreTiles = 0;
    public int numMoves = 0;
    public int gameCount = 1;
    private GameState gameState;
    private List<PlayerAI> players;
    public Text message;
    
    public Simulation()
    {
    }

    private void Start()
    {
        for (int countG = 0; countG < gameCount; countG++)
        {
            gameState = new GameState();
            players = new List<PlayerAI>();
            numMoves = 0;
            for (int i = 0; i < 4; i++) //dortkere bot add etmek için
            {
                PlayerAI player = new PlayerAI();
                player.index = i;
                players.Add(player);
            }
            // Players move in list order until TestPlayAI reports the game over, which breaks both
            // the player loop and this loop.
            while (true) // oyun bitene kadar
            {
                //bot1,2,3,4 example
                bool flag = false;
                int i = 0;
                foreach (PlayerAI player in players)
                {
                    flag = TestPlayAI(i);
                    i++;
                    if (flag)
                    {//if game is finished or dont have move left
                        break;
                    }
                }
                if (flag)
                {
                    break;
                }
            }
        }
        
    }
    
    private bool TestPlayAI(int i)
    {
        // The turn is read before the move, so the winner reported comes from the state before
        // this move changed it.
        int turn = gameState.GetTurn();
        try
        {
            players[i].PlaySimulation(gameState);
            numMoves += 1; //each game move
            gameState.CheckValid();
        }
        catch (GameFinishedException e)
        {
            // A finishing hand that is not complete is rethrown as a general Exception. It
            // propagates out of Start and stops the remaining games.
            if (!e.getHand().IsFinished())
            {
                throw new Exception(
                    "Hand is not finished. Check your implementation : " + e.getHand());   
            }

            handleGameFinished(turn, e.getHand());
            gameFinished++;
            Debug.Log(gameFinished+ " / "+noMoreTiles);
            return true;
        }

        // This is checked only after a normal move; an empty pile ends the game without a winner.
        if (gameState.GetTiles().Count <= 0)
        { //deste bittiyse
            handleNoMoreTilesLeft();
            noMoreTiles++;
            return true;
        }
        return false;
    }
    
    public void handleNoMoreTilesLeft()
    {
        Log.info("Taş kalmadı, [ " + numMoves + " ] kere oynandı");
        message.text += "\nTaş kalmadı, [ " + numMoves+ " ] kere oynandı";
    }

    public void handleGameFinished(int winner, Hand hand)
    {
        // Appends the move count, the winner's turn, the remaining tile count and the hand to the
        // on-screen text. It then logs pairs and series tiles as comma-separated lists, with
        // series flattened and no separator between them.
        message.text += "\nOyun Bitti,  [ " + numMoves + " ] Kazanan Player " + winner + " Kalan Taş:" + gameState.GetTilesCount();
        message.text += "\n" + hand.ToString();

        Log.info("Oyun Bitti,  [ " + numMoves + " ] Kazanan Player " + winner + " ");

        string pairs = "Çiftler: ";
        foreach (Pair p in hand.GetPairs())
        {
            pairs += p.ToString() + ",";
        }
        string series = "Seriler: ";
        foreach (List<Tile> serie in hand.GetSeries())
        {
            foreach (Tile t in serie)
            {
                series += t.ToString() + ",";
            }
        }
        Log.info(pairs);
        Log.info(series);
    }



}
