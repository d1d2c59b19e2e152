/*
 * Joins two path parts with a single backslash after trimming backslashes at the join, so a\ and
 * \b give a\b.
 */
using System;

namespace GarvaLor
{
    public static class StringExtensions
    {
        public static string ConnectPath(this string src, string szConnectWith)
        {
            string szReplace1 = src.TrimEnd(new char[] { '\\' });
            string szReplace2 = szConnectWith.TrimStart(new char[] { '\\' });
            return szReplace1 + "\\" + szReplace2;
        }
    }
}
