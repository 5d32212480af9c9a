/*
 * Provides a plain static Frequency that counts list items equal to a given item, matching the
 * extension method of the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Okey.Business.util
{
    public class Extensions
    {
        public Extensions()
        {
        }

        public static int Frequency<T>(List<T> list, T item)
        {
            return list.Where(t => t.Equals(item)).Count();
        }
    }
}
