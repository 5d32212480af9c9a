/*
 * Static extension helpers for lists, tiles and random choices used across the game code. All
 * randomized helpers draw from one shared System.Random instance. The two GetTileName overloads
 * apply the same naming scheme to Tile and PlayerTile, and the string helpers produce the text
 * used in logs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Okey.Business.util
{
    public static class Extension
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>
        /// Counts items by Equals, so for Tile the joker flags must match too. A null element in
        /// the list would throw when Equals is called on it.
        /// </summary>
        public static int Frequency<T>(this List<T> list, T item)
        {
            return list.Where(t => t.Equals(item)).Count();
        }



        /// <summary>
        /// Shuffles in place with Fisher–Yates: position i swaps with a random index from i to n-1.
        /// The same list is returned for chaining.
        /// </summary>
        public static List<T> Shuffle<T>(this List<T> array)
        {
            int n = array.Count;
            for (int i = 0; i < n; i++)
            {
                // NextDouble returns a random number between 0 and 1.
                // ... It is equivalent to Math.random() in Java.
                int r = i + (int)(_random.NextDouble() * (n - i));
                T t = array[r];
                array[r] = array[i];
                array[i] = t;
            }
            return array;
        }

        /// <summary>
        /// Appends the items in order at the tail. ToList enumerates the items completely first, so
        /// passing the list itself as items still works.
        /// </summary>
        public static void AddRange<T>(this LinkedList<T> source, IEnumerable<T> items)
          => items.ToList().ForEach(e => source.AddLast(e));

        /// <summary>
        /// A plain tile maps to a color prefix plus its value, for example a blue 7 gives m_7. A
        /// tile with the joker flag gives joker, and a false joker gives j. An unlisted color
        /// leaves only the number.
        /// </summary>
        public static string GetTileName(this Business.Tile tile)
    {
        string tileName = string.Empty;
        if (tile.IsFalseJoker() == false && tile.IsJoker() == false)
        {
            if (tile.GetColor() == Business.Color.BLACK)
                tileName = "s_";

            if (tile.GetColor() == Business.Color.BLUE)
                tileName = "m_";

            if (tile.GetColor() == Business.Color.ORANGE)
                tileName = "t_";

            if (tile.GetColor() == Business.Color.RED)
                tileName = "k_";
            tileName = tileName + tile.GetValue().ToString();
        }
        else if (tile.IsJoker())
        tileName = "joker";
        else
        tileName = "j";

        return tileName;
    }

        /// <summary>
        /// Uses the same naming as the Tile overload, read directly from PlayerTile's fields.
        /// </summary>
        public static string GetTileName(this PlayerTile tile)
        {
            string tileName = string.Empty;
            if (tile.falseJoker == false && tile.joker == false)
            {
                if (tile.color == Business.Color.BLACK)
                    tileName = "s_";

                if (tile.color == Business.Color.BLUE)
                    tileName = "m_";

                if (tile.color == Business.Color.ORANGE)
                    tileName = "t_";

                if (tile.color == Business.Color.RED)
                    tileName = "k_";
                tileName = tileName + tile.value.ToString();
            }
            else if (tile.joker)
                tileName = "joker";
            else
                tileName = "j";

            return tileName;
        }

        /// <summary>
        /// Wraps each tile's ToString in brackets, for example [K5][*S1]. An empty list gives an
        /// empty string.
        /// </summary>
        public static string ListTileToString(this List<Business.Tile> tiles)
        {
            string output = string.Empty;
            foreach(var tile in tiles)
            {
                output = output + "[" + tile + "]";
            }
            return output;
        }

        /// <summary>
        /// Orders all enum values by random keys and takes the first; an enum with no values gives
        /// default(T).
        /// </summary>
        public static T RandomEnumValue<T>()
    {
        return Enum.GetValues(typeof(T)).Cast<T>().OrderBy(x => _random.Next()).FirstOrDefault();
    }

        /// <summary>
        /// Makes the same random pick for sprites; an empty array yields null.
        /// </summary>
        public static Sprite RandomSprite(this Sprite[] sprites)
        {
            var sprite = sprites.OrderBy(x => _random.Next()).FirstOrDefault();
            return sprite;
        }


        /// <summary>
        /// Convert.ToInt32 rounds halves to the even number, so 2.5 gives 2 and 3.5 gives 4. Values
        /// outside the int range throw OverflowException.
        /// </summary>
        public static string ToIntString(this float floatValue)
        {
            return Convert.ToInt32(floatValue).ToString();
        }
    }
}
