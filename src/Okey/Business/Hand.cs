/*
 * Holds one arrangement of a player's tiles found during play: runs or sets as series, pairs, and
 * leftover free tiles. NumberOfTiles counts all three groups; IsFinished and NumberOfJokers read
 * them to judge a winning or a stronger hand. Equality is used by PlayContext to avoid storing the
 * same hand twice.
 */
using System.Text;
using Okey.Business.util;
using System.Collections.Generic;
using System.Linq;

namespace Okey.Business
{
	public class Hand
	{
		/// <summary>
		/// Groups of tiles that form a melded series, kept in insertion order.
		/// </summary>
		private LinkedList<List<Tile>> series = new LinkedList<List<Tile>> ();
		private LinkedList<Pair> pairs = new LinkedList<Pair> ();
		/// <summary>
		/// Tiles not placed in any series or pair. Fewer of these makes a better hand in
		/// HandComparator.
		/// </summary>
		private List<Tile> freeTiles = new List<Tile>();

		public Hand ()
		{
		}

		public LinkedList<Pair> GetPairs() {
			return this.pairs;
		}

		public List<Tile> GetFreeTiles ()
		{
			return freeTiles;
		}

		public void SetFreeTiles(List<Tile> freeTiles)
		{
			this.freeTiles = freeTiles;
		}

		public LinkedList<List<Tile>> GetSeries ()
		{
			return series;
		}

		public void AddSerie (List<Tile> serie)
		{
			this.series.AddLast(serie);
		}

		/// <summary>
		/// Each pair counts as two tiles. For example, 2 series of 3 plus 1 pair plus 4 free tiles
		/// gives 12.
		/// </summary>
		public int NumberOfTiles ()
		{
			int numberOfTiles = freeTiles.Count();
			foreach (List<Tile> serie in series) {
				numberOfTiles += serie.Count();
			}
			foreach(var pair in pairs) {
				numberOfTiles += 2;
			}
			return numberOfTiles;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder ();
			sb.Append (" Eli :");
			foreach (List<Tile> serie in series) {
				sb.Append (serie.ListTileToString()).Append(", ");
			}
			if (pairs.Count > 0) {
				sb.Append(string.Join(", ", pairs));
			}
			sb.Append (" Boştakiler-> ").Append(freeTiles.ListTileToString());
			return sb.ToString ();
		}

		/// <summary>
		/// Combines the hashes of freeTiles and series with the multiplier 31; pairs are left out.
		/// </summary>
		public override int GetHashCode ()
		{
			int prime = 31;
			int result = 1;
			result = prime * result
				+ ((freeTiles == null) ? 0 : freeTiles.GetHashCode ());
			result = prime * result + ((series == null) ? 0 : series.GetHashCode ());
			return result;
		}

		/// <summary>
		/// Requires the same runtime type and freeTiles equal by List.Equals. Every series here
		/// must also appear in the other hand's series; pairs are not compared.
		/// </summary>
		public override bool Equals (object obj)
		{
			if (this == obj)
				return true;
			if (obj == null)
				return false;
			if (GetType () != obj.GetType ())
				return false;
			Hand other = (Hand)obj;
			if (freeTiles == null) {
				if (other.freeTiles != null)
					return false;
			} else if (!freeTiles.Equals (other.freeTiles))
				return false;
			if (series == null) {
				if (other.series != null)
					return false;
			} else {
				foreach(var serie in series) {
					if(!other.series.Contains(serie)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A finished hand has exactly 15 tiles with one free tile left, for example 14 in series
		/// plus the single tile to discard.
		/// </summary>
		public bool IsFinished ()
		{
			if (NumberOfTiles () != 15)
				return false;
			if (freeTiles.Count != 1)
				return false;
			return true;
		}

		/// <summary>
		/// Counts joker copies in the free tiles and the series only; tiles inside pairs are not
		/// counted.
		/// </summary>
		public int NumberOfJokers (Tile joker)
		{
			int freq = freeTiles.Frequency (joker);
			foreach (List<Tile> serie in series) {
				freq += serie.Frequency (joker);
			}
			return freq;		
		}

		/// <summary>
		/// Searches free tiles, then series, then both tiles of each pair, using Tile.Equals.
		/// </summary>
		public bool Contains (Tile tile)
		{
			foreach (Tile t in freeTiles) {
				if (tile.Equals (t)) {
					return true;
				}
			}
			foreach (List<Tile> serie in series) {
				foreach (Tile t in serie) {
					if (tile.Equals (t)) {
						return true;
					}
				}
			}
			foreach (Pair pair in pairs) {
				if(tile.Equals(pair.getTile1 ()) || tile.Equals(pair.getTile2()))
				{
					return true;
				}
			}
			return false;
		}
	}
}
