/*
 * Collects distinct Hand arrangements. packCurrentHand stores currentHand and starts a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Okey.Business
{
	public class PlayContext
	{
		public List<Hand> hands = new List<Hand> ();
		public Hand currentHand = new Hand();

		public PlayContext ()
		{
		}

		/// <summary>
		/// Stores currentHand and starts a new one only if no Equal hand is already stored. On a
		/// duplicate, currentHand stays in use.
		/// </summary>
		public void packCurrentHand() {
			if(!hands.Contains(currentHand)) {
				hands.Add(currentHand);
				currentHand = new Hand();
			}
		}
	}
}
