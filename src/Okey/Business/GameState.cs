/*
 * Sets up and holds one four-player Okey deal: the face-up tile, the joker derived from it, each
 * player's hand, each player's discard stack and the center draw stack. The constructor picks a
 * random face-up tile and builds a shuffled set of tiles from it. It deals 14 tiles to every
 * player, gives one extra tile to player 0, and keeps the rest as the center stack. Players then
 * draw with DrawFromCenterTiles or DrawFromDiscardedTiles and end their move with DiscardTile,
 * which is the only place the turn advances. The getters return the live internal lists, so
 * callers that change them change the game itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Okey.Business.util;

namespace Okey.Business
{
	public class GameState
	{
		/// <summary>
		/// One Random shared by all instances, used by RandomFaceUpTile.
		/// </summary>
		private static Random random = new Random ();
		/// <summary>
		/// One discard stack per player. Index 0 is the most recent discard, because DiscardTile
		/// inserts at the front.
		/// </summary>
		private List<List<Tile>> discardedTiles;
		private List<List<Tile>> playerTiles;
		/// <summary>
		/// Center draw stack. Draws always take index 0.
		/// </summary>
		private List<Tile> tiles;
		private Tile faceUpTile;
		/// <summary>
		/// Index of the player to move. It is still 0 during construction, so player 0 gets the
		/// fifteenth tile. Only DiscardTile changes it.
		/// </summary>
		private int turn;

		public GameState ()
		{
			faceUpTile = RandomFaceUpTile ();
			List<Tile> shuffledTile = ShuffleTiles (faceUpTile);
			playerTiles = new List<List<Tile>> (4);
			discardedTiles = new List<List<Tile>> (4);
			for (int player = 0; player < 4; player++) {
				playerTiles.Add (new List<Tile> ());
				discardedTiles.Add (new List<Tile> ());
			}
			// Deals round-robin: 14 rounds of one tile per player, 56 tiles in all, each taken
			// from the front of the shuffled list.
			for (int i = 0; i < 14; i++) {
				for (int player = 0; player < 4; player++) {
					Tile tile = shuffledTile [0];
					shuffledTile.Remove (tile);
					playerTiles [player].Add (tile);
				}
			}
			// The extra tile goes to player `turn`, which is 0 here, so that player starts with 15
			// tiles and must discard first.
			Tile firstTile = shuffledTile [0];
			shuffledTile.Remove (firstTile);
			playerTiles [turn].Add (firstTile);
			// Logging only: reports players who hold a joker, and the positions in the center
			// stack of tiles whose text contains "*".
			Tile joker = GetJoker ();
			int j = 0;
			foreach(var list in playerTiles) {
				if(list.Contains(joker)) {
					Log.info("Player " + j + " okeye sahip");
					Log.info(playerTiles[j].ListTileToString());
				}
				j++;
			}
			j = 0;
			foreach(var tile in shuffledTile) {
				if(tile.ToString().Contains("*")) {
					Log.info(j + ". taş " + tile.ToString());
				}
				j++;
			}
			tiles = shuffledTile;
		}

		public static Tile RandomFaceUpTile() {
			// The color is one of the first four Color values by cast; the value lies in 1..13.
			int color = random.Next (4);
			int value = random.Next(13) + 1;
			return new Tile(value, (Color)color);
		}

		public static List<Tile> ShuffleTiles (Tile faceUpTile)
		{
			List<Tile> tiles = new List<Tile> (106);
			Tile joker = Tile.JokerFromFaceUpTile (faceUpTile);
			foreach (Color color in Enum.GetValues(typeof(Color)).Cast<Color> ())
			{
				// Adds two copies of each value 1..13 per color. The value and color that match
				// the joker derived from the face-up tile get Tile.Joker instances instead.
				for (int i = 1; i <= 13; i++)
				{
					if(i == joker.GetValue() && color == joker.GetColor()) {
						tiles.Add(Tile.Joker(i, color));
						tiles.Add(Tile.Joker(i, color));
					} else {
						tiles.Add(new Tile(i, color));
						tiles.Add(new Tile(i, color));
					} 
				}
			}
			// Drops one tile equal to the face-up tile and adds two false jokers. With four
			// colors: 104 - 1 + 2 = 105 tiles, and CheckValid counts the face-up tile to reach
			// 106.
			tiles.Remove (faceUpTile);
			tiles.Add (Tile.FalseJokerFromFaceUpTile (faceUpTile));
			tiles.Add (Tile.FalseJokerFromFaceUpTile (faceUpTile));
			tiles.Shuffle ();
			return tiles;
		}

		/// <summary>
		/// Peeks at the next center tile without removing it. Returns null when the stack is empty.
		/// </summary>
		public Tile TopCenterTile() {
			if (tiles.Count <= 0) {
				return null;
			}
			return tiles [0];
		}

		/// <summary>
		/// Returns the player's most recent discard, or null if the player has none.
		/// </summary>
		public Tile TopDiscardedTileOfPlayer(int playerIndex) {
			List<Tile> playerDiscardedTiles = discardedTiles [playerIndex];
			if(playerDiscardedTiles.Count <= 0) {
				return null;
			}
			return playerDiscardedTiles[0];
		}

		/// <summary>
		/// Returns the player's second most recent discard, or null unless there are at least two.
		/// </summary>
		public Tile TopDiscardedTileForPlayer(int playerIndex) {
			List<Tile> discardedTileOfPlayer = discardedTiles[playerIndex];
			if(discardedTileOfPlayer.Count<=1)
			{
				return null;
			}
			return discardedTileOfPlayer[1];
		}

		/// <summary>
		/// The parameter is the drawing player's index; the turn field is not touched. Throws when
		/// the center is empty.
		/// </summary>
		public Tile DrawFromCenterTiles(int turn) {
			if (tiles.Count <= 0) {
				throw new Exception("Player " + turn + " taş çekemez, ortada taş kalmadı");
			}
			Tile t1 = tiles [0];
			tiles.Remove (tiles[0]);
			playerTiles [turn].Add (t1);
			Log.debug("Player " + turn + " ortadan çektiği taş; " + t1);
			return t1;
		}

		public Tile DrawFromDiscardedTiles(int turn) {
			// A player may only take the previous player's latest discard. For example, player 0
			// takes from player 3.
			int previousPlayer = OkeyUtil.previousPlayer (turn);
			List<Tile> discardedTile = discardedTiles [previousPlayer];
			if (discardedTile.Count <= 0) {
				throw new Exception(previousPlayer + " oyuncusunun attığı taş yok");
			}
			Tile t1 = discardedTile[0];
			discardedTiles [previousPlayer].RemoveRange(0,1);
			playerTiles [turn].Add (t1);
			Log.debug("Player " + turn + " atılmış taşlardan " + t1 + " çekti");
			return t1;
		}

		/// <summary>
		/// Throws if the hand has no equal tile. Otherwise it moves the tile to the front of this
		/// player's discard stack and sets turn to the next player after the parameter, for example
		/// 3 becomes 0.
		/// </summary>
		public void DiscardTile(int turn, Tile tile) {
			List<Tile> playerTile = playerTiles [turn];
			bool removed = playerTile.Remove (tile);
			if (removed) {
				discardedTiles[turn].Insert(0, tile);	
			} else {
				throw new Exception("Player " + turn + " bu taşa sahip değil; " + tile + ", o yüzden bu taşı atamaz.");
			}
			Log.debug("Player " + turn +" attığı taş " + tile);
			this.turn = OkeyUtil.nextTurn (turn);
		}

		public Tile GetJoker() {
			return Tile.JokerFromFaceUpTile (faceUpTile);
		}

		public Tile GetFalseJoker() {
			return Tile.FalseJokerFromFaceUpTile (faceUpTile);
		}

		/// <summary>
		/// Returns the live list, not a copy. PlayerAI reads hands through these getters.
		/// </summary>
		public List<List<Tile>> GetDiscardedTiles() {
			return discardedTiles;
		}

		public List<List<Tile>> GetPlayerTiles() {
			return playerTiles;
		}

		public List<Tile> GetTiles() {
			return tiles;
		}

		public int GetTilesCount() {
			return tiles.Count;
		}

		public Tile GetFaceUpTile() {
			return faceUpTile;
		}

		public int GetTurn() {
			return turn;
		}

		/// <summary>
		/// Each hand must hold 14 or 15 tiles. The count of center, hand and discard tiles plus the
		/// face-up tile must not exceed 107.
		/// </summary>
		public void CheckValid() {
			int totalTiles = tiles.Count ();
			foreach (var playerTile in playerTiles){
				totalTiles += playerTile.Count();
				if(playerTile.Count() > 15 || playerTile.Count() < 14) {
					throw new Exception("Tüm oyuncuların 14 yada 15 taşı olmalıdır. " + playerTiles);
				}
			}
			foreach(var discardTile in discardedTiles) {
				totalTiles += discardTile.Count ();
			}
			totalTiles += 1;//faceUpTile
			int totalTile = 106;
			if (totalTiles > totalTile + 1) {
				throw new Exception ("Oyunda " + totalTiles + " taş var. Olması gereken " + totalTile);
			}
		}
	}

}
