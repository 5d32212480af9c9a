/*
 * Represents one Okey tile as a number value and a color, plus two flags that tell a plain tile
 * from a false joker and a joker. Equality compares all four fields, while the hash uses only
 * color and value, so equal tiles always hash alike. The factories derive a joker from the face-up
 * tile as the next value in the same color, wrapping 13 to 1.
 */
using System;

namespace Okey.Business
{
    [Serializable]
	public class Tile
	{
		public int value;
		public Color color;
		public bool falseJoker = false;
		public bool joker = false;

		public Tile(int value, Color color, bool falseJoker, bool joker)
		{
			this.value = value;
			this.color = color;
			this.falseJoker = falseJoker;
			this.joker = joker;
		}

		public Tile(int value, Color color)
		{
			this.value = value;
			this.color = color;
			this.falseJoker = false;
			this.joker = false;
		}

		public Tile(Tile tile)
		{
			this.color = tile.color;
			this.value = tile.value;
			this.falseJoker = tile.falseJoker;
			this.joker = tile.joker;
		}

		public static Tile FalseJoker(int value, Color color)
		{
			Tile falseJoker = new Tile(value, color);
			falseJoker.falseJoker = true;
			falseJoker.joker = false;
			return falseJoker;
		}

		public static Tile Joker(int value, Color color)
		{
			Tile joker = new Tile(value, color);
			joker.falseJoker = false;
			joker.joker = true;
			return joker;
		}

		/// <summary>
		/// For example, a face-up red 7 gives a red 8 false joker, and a red 13 gives a red 1.
		/// </summary>
		public static Tile FalseJokerFromFaceUpTile(Tile faceUpTile)
		{

			Color jokerColor = faceUpTile.GetColor();

			int jokerValue = faceUpTile.GetValue() + 1;
			if (jokerValue > 13)
			{
				jokerValue = 1;
			}

			return FalseJoker(jokerValue, jokerColor);
		}

		public static Tile JokerFromFaceUpTile(Tile faceUpTile)
		{
			Color jokerColor = faceUpTile.GetColor();

			int jokerValue = faceUpTile.GetValue() + 1;
			if (jokerValue > 13)
			{
				jokerValue = 1;
			}

			return Joker(jokerValue, jokerColor);
		}

		public bool IsFalseJoker()
		{
			return this.falseJoker;
		}

		public bool IsJoker()
		{
			return this.joker;
		}

		/// <summary>
		/// Orders tiles by the color enum's order, then by value. The flags are ignored, so this
		/// can return 0 for tiles that Equals treats as different.
		/// </summary>
		public int CompareTo(Tile tile)
		{
			if (this.color < tile.color) return -1;
			if (this.color > tile.color) return 1;

			if (this.value < tile.value) return -1;
			if (this.value > tile.value) return 1;

			return 0;
		}

		public int GetValue()
		{
			return value;
		}

		public Color GetColor()
		{
			return color;
		}

		/// <summary>
		/// Combines color and value with 31 as the multiplier. Leaving the flags out still agrees
		/// with Equals, since equal tiles share color and value.
		/// </summary>
		public override int GetHashCode()
		{
			int prime = 31;
			int result = 1;
			result = prime * result + (color.GetHashCode());
			result = prime * result + value;
			return result;
		}

		public override bool Equals(object obj)
		{
			if (this == obj)
			{
				return true;
			}

			if (obj == null)
			{
				return false;
			}

			// Requires an exact type match, so an instance of a subclass never equals a Tile.
			if (this.GetType() != obj.GetType())
			{
				return false;
			}

			Tile other = (Tile)obj;
			if (color != other.color)
			{
				return false;
			}

			if (value != other.value)
			{
				return false;
			}

			if (falseJoker != other.falseJoker)
			{
				return false;
			}
			if (joker != other.joker)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// J marks a false joker and * marks a joker, followed by a color letter and the value, so
		/// a red joker 5 prints *K5. An unlisted color prints NA with no prefix.
		/// </summary>
		public override String ToString()
		{

			string jokerString = string.Empty;

			if (IsFalseJoker())
			{
				jokerString = "J";
			}
			else if (IsJoker())
			{
				jokerString = "*";
			}

			switch (color)
			{
				case Color.BLACK: return jokerString + "S" + value;
				case Color.RED: return jokerString + "K" + value;
				case Color.BLUE: return jokerString + "M" + value;
				case Color.ORANGE: return jokerString + "T" + value;
				default: return "NA";
			}
		}
	}
}
