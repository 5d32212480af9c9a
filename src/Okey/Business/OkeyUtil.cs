/*
 * Seat arithmetic for four players: the next turn is (turn + 1) % 4, and player 0's previous
 * player is 3.
 */
namespace Okey.Business
{
	public class OkeyUtil
	{
		public OkeyUtil ()
		{
		}

		public static int nextTurn(int turn) {
			return (turn + 1) % 4;
		}

		public static int previousPlayer(int player) {
			if(player == 0) {
				return 3;
			} else {
				return player - 1;
			}
		
		}
	}
}
