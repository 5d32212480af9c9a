/*
 * Orders hands best-first: the hand with fewer free tiles comes first, and on a tie the one with
 * more jokers comes first.
 */
using System.Collections.Generic;
using System.Linq;
using Okey.Business.util;

namespace Okey.Business
{
	public class HandComparator : IComparer<Hand>
	{
		private Tile joker;
		
		public HandComparator (Tile joker)
		{
			this.joker = joker;
		}

		public int Compare (Hand h1, Hand h2)
		{
			// Example: 3 free tiles against 5 returns -1, so h1 is ranked better.
			int n1 = h1.GetFreeTiles ().Count();
			int n2 = h2.GetFreeTiles ().Count();
			if (n1 < n2)
				return -1;
			if (n1 > n2)
				return 1;
			int j1 = h1.NumberOfJokers (joker);
			int j2 = h2.NumberOfJokers (joker);
			if (j1 > j2) {
				Log.info("h1 *  : " + h1);
				Log.info("h2 : " + h2);
				return -1;
			}
			if (j1 < j2) {
				Log.info("h1 : " + h1);
				Log.info("h2 * : " + h2);
				return 1;
			}
			
			return 0;
		}
	}
}
