/*
 * Chooses a hand for an Okey tile rack. Play first counts duplicate tiles as pairs and, at or
 * above a threshold, returns a pairs hand with the rest left free. Otherwise it recursively
 * enumerates every way of carving the tiles into series: runs of one color with consecutive
 * values, and sets of one value across colors. It keeps only hands that account for every tile,
 * sorts them with HandComparator and returns the first one, or null when there are none. The
 * player flag passed to Play is stored in a field and changes how runs are built: jokers fill
 * gaps, and runs are split and expanded into sub-runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Okey.Business.util;

namespace Okey.Business
{
	public class SmartOkeyBot : IOkeyBot
	{
		/// <summary>
		/// Set by each Play call and read by FindAllRuns. Calling FindAllRuns or FindAllSeries
		/// directly uses whatever value the last Play left here.
		/// </summary>
		private bool player = false;
		/// <summary>
		/// Minimum number of duplicate pairs at which Play drops the series search and returns a
		/// pairs hand. It can be changed through SetPairThreshold.
		/// </summary>
		private int pairThreshold = 4;

		public Hand Play(Tile joker, List<Tile> tiles, bool player)
		{

			this.player = player;

			List<Pair> pairs = FindPairs(joker, tiles);
			// With four or more pairs (the default threshold), the series search below never runs.
			if (pairs.Count() >= pairThreshold)
			{
				return PlayForPairs(tiles, pairs);
			}


			List<Hand> hands = FindAllPossibleHands(joker, tiles);
			// An empty result is only logged; execution continues and returns null below.
			if (hands.Count() == 0)
			{
				Log.info(joker.ToString());
				Log.info(tiles.ListTileToString());
			}
			HandComparator comparator = new HandComparator(joker);
			// The ordering belongs to HandComparator, which is given the joker; the hand sorted
			// first is returned.
			hands.Sort(comparator);

			if (hands.Count > 0)
			{
				return hands[0];
			}

			return null;
		}

		/// <summary>
		/// Every tile for which hand.Contains is false becomes a free tile, so tiles the pairs do
		/// not cover still appear in the hand.
		/// </summary>
		private Hand PlayForPairs(List<Tile> tiles, List<Pair> pairs)
		{
			Hand hand = new Hand();
			hand.GetPairs().AddRange(pairs);
			foreach (Tile tile in tiles)
			{
				if (!hand.Contains(tile))
				{
					hand.GetFreeTiles().Add(tile);
				}
			}

			return hand;
		}


		public List<Hand> FindAllPossibleHands(Tile joker, List<Tile> tiles)
		{
			PlayContext context = new PlayContext();
			// The full tile count is passed so that DoPlay stores only hands that use every
			// starting tile.
			DoPlay(context, joker, tiles, tiles.Count());
			return context.hands;
		}


		/// <summary>
		/// Each series is added to the current hand, then the recursion continues on the remaining
		/// tiles. It ends when the remaining tiles form no series; those leftovers become free tiles.
		/// The next series at the same level starts again from the series that led there.
		/// </summary>
		private void DoPlay(PlayContext context,
			Tile joker, List<Tile> tiles, int numberOfTilesInAHand)
		{

			List<List<Tile>> series = FindAllSeries(joker, tiles);
			if (series.Count <= 0)
			{
				context.currentHand.SetFreeTiles(tiles);
				// Leaves whose series and free tiles do not add up to the starting count are not
				// stored.
				if (context.currentHand.NumberOfTiles() == numberOfTilesInAHand)
				{
					context.packCurrentHand();
				}
			}
			else
			{
				foreach (List<Tile> serie in series)
				{
					// A snapshot of the series already placed is taken before adding this one, so
					// the hand can be rebuilt for the next sibling series.
					List<List<Tile>> path = context.currentHand.GetSeries().ToList();
					context.currentHand.AddSerie(serie);

					// Rest removes one occurrence per series tile, so a duplicate of a series tile
					// stays available to deeper levels.
					List<Tile> rest = Rest(tiles, serie);

					DoPlay(context, joker, rest, numberOfTilesInAHand);
					// Instead of undoing changes, a new Hand is built and the snapshot is replayed
					// onto it. The next sibling therefore starts from the same prefix of series,
					// with none of the deeper call's series or free tiles.
					context.currentHand = new Hand();
					path.ForEach(context.currentHand.AddSerie);
				}
			}
		}

		/// <summary>
		/// Runs come first, then sets converted to value-ordered lists. An empty tile list yields
		/// no series, which ends DoPlay's recursion.
		/// </summary>
		public List<List<Tile>> FindAllSeries(Tile joker, List<Tile> tiles)
		{
			if (tiles.Count <= 0)
			{
				return new List<List<Tile>>();
			}

			List<HashSet<Tile>> sets = FindAllSets(joker, tiles);
			List<List<Tile>> runs = FindAllRuns(joker, tiles);

			List<List<Tile>> series = new List<List<Tile>>(runs);
			foreach (HashSet<Tile> set in sets)
			{
				List<Tile> serie = ToList(set);
				if (serie.Count >= 0)
				{
					series.Add(serie);
				}
			}

			return series;
		}

		/// <summary>
		/// Each repeat of a tile already seen yields one pair of that tile with itself, so three
		/// equal tiles give two pairs. Equality is Tile.Equals, so the joker flags must match too.
		/// </summary>
		public List<Pair> FindPairs(Tile joker, List<Tile> tiles)
		{
			HashSet<Tile> filter = new HashSet<Tile>();
			List<Pair> pairs = new List<Pair>();
			foreach (Tile tile in tiles)
			{
				if (filter.Contains(tile))
				{
					Pair p = new Pair(tile, tile);
					pairs.Add(p);
				}
				else
				{
					filter.Add(tile);
				}
			}

			return pairs;
		}

		/// <summary>
		/// Builds groups of three or more same-value tiles. When the rack holds one or two copies
		/// of the joker tile, two-tile groups are also taken and topped up with the joker in place,
		/// and each three-tile group gains an extra copy with the joker added.
		/// </summary>
		private List<HashSet<Tile>> FindAllSets(Tile joker, List<Tile> tiles)
		{
			List<HashSet<Tile>> sets = FindAllSets(3, joker, tiles);
			int jokerFrequency = tiles.Frequency(joker);
			List<HashSet<Tile>> setsWithJoker = new List<HashSet<Tile>>();
			if (jokerFrequency == 1)
			{
				sets = FindAllSets(2, joker, tiles);
				foreach (HashSet<Tile> set in sets)
				{
					if (set.Count() == 2)
					{
						set.Add(joker);
					}
					else if (set.Count() == 3)
					{
						HashSet<Tile> temp = new HashSet<Tile>(set);
						temp.Add(joker);
						setsWithJoker.Add(temp);
					}
				}
			}
			else if (jokerFrequency == 2)
			{
				sets = FindAllSets(2, joker, tiles);
				foreach (HashSet<Tile> set in sets)
				{
					if (set.Count() == 2)
					{
						set.Add(joker);
						set.Add(joker);
					}
					else if (set.Count() == 3)
					{
						HashSet<Tile> temp = new HashSet<Tile>(set);
						temp.Add(joker);
						setsWithJoker.Add(temp);
					}
				}
			}
			sets.AddRange(setsWithJoker);
			return sets;
		}

		/// <summary>
		/// For each value from 1 to 13, collects the distinct tiles of that value, drops any tile
		/// equal to the joker, and keeps the group if it reaches minLength. With all four colors of
		/// one value present, that value contributes five sets: the full group plus its four
		/// three-tile subsets.
		/// </summary>
		private List<HashSet<Tile>> FindAllSets(int minLength, Tile joker, List<Tile> tiles)
		{
			List<HashSet<Tile>> sets = new List<HashSet<Tile>>();

			for (int value = 1; value <= 13; value++)
			{

				HashSet<Tile> filtered = FilterByValue(value, tiles);
				filtered.Remove(joker); // remove any existing jokers!

				if (filtered.Count() >= minLength)
				{
					sets.Add(filtered);
					// if filter is size of 4, meaning that series can be 3 only,
					// we need to add other version have 4 tiles, 1 removed
					if (filtered.Count() == 4)
					{
						foreach (Tile tile in filtered)
						{
							HashSet<Tile> temp = new HashSet<Tile>(filtered);
							temp.Remove(tile);
							sets.Add(temp);
						}
					}
				}
			}
			return sets;
		}

		/// <summary>
		/// For each color, tiles are sorted by value and scanned into maximal runs of consecutive
		/// values; runs shorter than three are discarded. When both 13 and 1 are present, a 1 is
		/// moved behind the 13 so that 12-13-1 can form a run. In player mode, jokers counted from
		/// the rack fill one-value gaps or prefix runs, and the results are then split and
		/// expanded.
		/// </summary>
		public List<List<Tile>> FindAllRuns(Tile joker, List<Tile> tiles)
		{
			List<List<Tile>> runs = new List<List<Tile>>();
			int jokerFrequency = tiles.Frequency(joker);
			foreach (Color color in Enum.GetValues(typeof(Color)))
			{

				List<Tile> filteredAndOrdered = FilterByColor(color, tiles);
				// In player mode, one copy of the joker tile is taken out of its color, so jokers
				// enter runs only through the gap rules below.
				if (player && filteredAndOrdered.Contains(joker))
				{
					filteredAndOrdered.Remove(joker);
				}
				filteredAndOrdered = filteredAndOrdered.OrderBy(p => p.GetValue()).ToList();

				if (filteredAndOrdered.Count > 0)
				{
					// For example, 1,11,12,13 becomes 11,12,13,1.
					if (filteredAndOrdered.Where(p => p.value == 13).Count() > 0)
					{
						if (filteredAndOrdered.Where(p => p.value == 1).Count() > 0)
						{
							Tile a = filteredAndOrdered.Where(p => p.value == 1).FirstOrDefault();
							filteredAndOrdered.Remove(a);
							filteredAndOrdered.Add(a);
						}
					}
				}
				List<Tile> temp = new List<Tile>();
				for (int i = 0; i < filteredAndOrdered.Count(); i++)
				{//this for is about available serie lenght more than 3
					Tile tile = filteredAndOrdered[i];

					if (temp.Count <= 0)
					{
						temp.Add(tile);

					}
					else
					{
						Tile lastAdded = temp[temp.Count() - 1];
						if (player)
						{
							if ((lastAdded.GetValue() + 1 == tile.GetValue())
								|| (lastAdded.GetValue() == 13 && tile.GetValue() == 1))
							{
								// Only a joker that no one-value gap further on in this color needs
								// goes here, and it extends the run before its first tile.
								if (jokerFrequency > 0 && jokerFrequency > filteredAndOrdered.Skip(i).Zip(filteredAndOrdered.Skip(i + 1), (before, after) =>
									before.GetValue() + 2 == after.GetValue() || (before.GetValue() == 12 && after.GetValue() == 1)).Count(gap => gap))
								{
									// Example: with one joker and no later gaps, [4] followed by 5
									// becomes [joker,4,5].
									temp.Insert(0, joker);
									temp.Add(tile);
									jokerFrequency--;
									continue;
								}
							}
							// A gap of exactly one value, such as 5 then 7, or 12 then 1 after the
							// reordering, is bridged with a joker while any remain.
							if ((lastAdded.GetValue() + 2 == tile.GetValue())
								|| (lastAdded.GetValue() == 12 && tile.GetValue() == 1))
							{
								if (jokerFrequency > 0)
								{
									temp.Add(joker);
									temp.Add(tile);
									jokerFrequency--;
									continue;
								}
							}
						}

						// A duplicate of the last tile is moved to the end and i steps back, so
						// the next tile is examined at this index and the copy is reconsidered
						// later, where it can start another run. A duplicate at the last index is
						// not moved and falls through to the branches below.
						if (lastAdded.Equals(tile) && i < (filteredAndOrdered.Count() - 1))
						{
							Tile tileToRemove = filteredAndOrdered[i];
							filteredAndOrdered.Remove(tileToRemove);
							filteredAndOrdered.Add(tileToRemove);
							i--;
						}
						else if ((lastAdded.GetValue() + 1 == tile.GetValue())
							|| (lastAdded.GetValue() == 13 && tile.GetValue() == 1))
						{
							// A run that has wrapped from 13 to 1 is not continued: after 12,13,1
							// a following 2 is skipped without closing the run.
							if (temp.Count() >= 2)
							{
								Tile preLastAdded = temp[temp.Count() - 2];
								if (preLastAdded.GetValue() == 13)
								{
									continue;
								}
							}

							temp.Add(tile);
						}
						else
						{
							// Any other step closes the current run. The run is kept only with
							// three or more tiles, and it is copied because temp is reused.
							if (temp.Count() >= 3)
							{
								runs.Add(CopyTileList(temp));
							}
							temp.Clear();
							temp.Add(tile);
						}
					}
				}
				if (temp.Count >= 3)
				{
					runs.Add(CopyTileList(temp));
				}
				temp.Clear();
			}
			if (player)
			{

				// Splitting happens before exploding, so sub-runs of the split halves are produced
				// as well.
				SplitRuns(ref runs, tiles);
				List<List<Tile>> tempRuns = new List<List<Tile>>();
				foreach (List<Tile> run in runs)
				{
					List<List<Tile>> explodedRun = ExplodeRun(run);
					tempRuns.AddRange(explodedRun);
				}
				return tempRuns;
			}
			return runs;
		}

		/// <summary>
		/// Runs shorter than four come back unchanged. Longer runs become every sublist of three or
		/// more tiles, including the whole run. For five tiles this gives [0..2], [0..3], [0..4],
		/// [1..3], [1..4] and [2..4].
		/// </summary>
		private List<List<Tile>> ExplodeRun(List<Tile> run)
		{
			List<List<Tile>> list = new List<List<Tile>>();
			if (run.Count() < 4)
			{
				list.Add(run);
				return list;
			}
			for (int i = 0, l = run.Count(); i < l - 2; i++)
			{
				for (int j = 2; j < l; j++)
				{
					if (j > i && j - i >= 2)
					{
						List<Tile> temp = SubList(run, i, j);
						list.Add(temp);
					}
				}
			}

			return list;
		}

		/// <summary>
		/// In runs of five or more, each inner tile at index 2 through Count-3 that appears exactly
		/// twice in the rack becomes a split point. The run up to and including that tile, and a
		/// copy of the tile followed by the rest, are added as two extra runs; the original runs
		/// are kept. For example, 3,4,5,6,7 with two 5s adds 3,4,5 and 5,6,7.
		/// </summary>
		private void SplitRuns(
			ref List<List<Tile>> orderedSeries, List<Tile> originalList)
		{

			List<List<Tile>> extraOrderedSeries = new List<List<Tile>>();

			foreach (List<Tile> orderedSerie in orderedSeries)
			{

				if (orderedSerie.Count() < 5)
				{ // if size is less than 5
				  // series, we couldn't split it
					continue;
				}

				for (int i = orderedSerie.Count(), j = 2; j <= i - 3; j++)
				{
					Tile tile = orderedSerie[j];
					int frequency = originalList.Frequency(tile);

					if (frequency == 2)
					{
						List<Tile> firstPart = SubList(orderedSerie, 0, j);
						List<Tile> secondPart = SubList(
							orderedSerie, j + 1, orderedSerie.Count() - 1);
						secondPart.Insert(0, tile);

						extraOrderedSeries.Add(firstPart);
						extraOrderedSeries.Add(secondPart);
					}
				}
			}
			orderedSeries.AddRange(extraOrderedSeries);
		}

		/// <summary>
		/// Both ends are inclusive: SubList(l, 1, 3) returns l[1], l[2] and l[3].
		/// </summary>
		public static List<Tile> SubList(List<Tile> list, int start, int end)
		{
			List<Tile> subList = new List<Tile>();

			for (int i = start; i <= end; i++)
			{
				subList.Add(list[i]);
			}

			return subList;
		}

		/// <summary>
		/// Tiles equal by Tile.Equals collapse into one entry, so a value group holds at most one
		/// copy of each tile.
		/// </summary>
		public static HashSet<Tile> FilterByValue(
			int value, List<Tile> tiles)
		{
			HashSet<Tile> seq = new HashSet<Tile>();
			foreach (Tile tile in tiles)
			{
				if (tile.GetValue() == value)
				{
					seq.Add(tile);
				}
			}
			return seq;
		}

		/// <summary>
		/// Duplicates and input order are kept; callers sort afterwards.
		/// </summary>
		public static List<Tile> FilterByColor(
			Color color, List<Tile> tiles)
		{
			List<Tile> seq = new List<Tile>();
			foreach (Tile tile in tiles)
			{
				if (tile.GetColor() == color)
				{
					seq.Add(tile);
				}
			}
			return seq;
		}

		private static List<Tile> CopyTileList(List<Tile> l)
		{
			List<Tile> tmpList = new List<Tile>();
			foreach (Tile tile in l)
			{
				tmpList.Add(tile);
			}
			return tmpList;
		}

		/// <summary>
		/// Orders the set by value, moving a 1 behind a 13 in the same way as FindAllRuns. A null
		/// or empty set gives an empty list.
		/// </summary>
		public static List<Tile> ToList(HashSet<Tile> set)
		{
			if (set is null || set.Count() == 0)
			{
				return new List<Tile>();
			}

			List<Tile> orderedList = new List<Tile>();

			foreach (Tile tile in set)
			{
				orderedList.Add(tile);
			}

			orderedList = orderedList.OrderBy(p => p.GetValue()).ToList();
			if (orderedList.Count > 0)
			{
				if (orderedList.Where(p => p.value == 13).Count() > 0)
				{
					if (orderedList.Where(p => p.value == 1).Count() > 0)
					{
						Tile a = orderedList.Where(p => p.value == 1).FirstOrDefault();
						orderedList.Remove(a);
						orderedList.Add(a);
					}
				}
			}
			return orderedList;
		}

		/// <summary>
		/// Returns a copy of tiles minus one occurrence per series tile. A series tile not found in
		/// tiles is simply not removed, because List.Remove then does nothing.
		/// </summary>
		public static List<Tile> Rest(List<Tile> tiles, List<Tile> serie)
		{
			List<Tile> rest = new List<Tile>();
			foreach (Tile tile in tiles)
			{
				rest.Add(tile);
			}
			foreach (Tile tile in serie)
			{
				rest.Remove(tile);
			}
			return rest;
		}

		public int GetPairThreshold()
		{
			return pairThreshold;
		}


		public void SetPairThreshold(int pairThreshold)
		{
			this.pairThreshold = pairThreshold;
		}
	}
}
