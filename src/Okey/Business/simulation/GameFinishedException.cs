/*
 * Carries the index of the player and the hand a game ended with, so the code catching it can
 * check and report the finishing hand.
 */
using Okey.Business.simulation;
using System;

namespace Okey.Business.simulation
{
	public class GameFinishedException : Exception
	{
		private int playerIndex;
		private Hand hand;

		public GameFinishedException(int playerIndex, Hand hand)
		{
			this.playerIndex = playerIndex;
			this.hand = hand;
		}

		public int getPlayerIndex()
		{
			return playerIndex;
		}
		public Hand getHand()
		{
			return hand;
		}
	}
}
