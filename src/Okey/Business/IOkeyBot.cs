using System.Collections.Generic;

namespace Okey.Business
{
	/// <summary>
	/// Groups a hand into series, pairs and free tiles. In player mode jokers fill gaps in runs.
	/// </summary>
	public interface IOkeyBot
	{
		Hand Play(Tile joker, List<Tile> tiles, bool player);
	}
}
