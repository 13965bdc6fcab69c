/*
 * Avoids string allocation for small numbers by caching text for 0 to 149 and point labels "+0" to
 * "+9", falling back to formatting outside those ranges.
 */
using UnityEngine;

public static class IntExtensions
{
    public static string[] cachedInts;
    public static string[] cachedPointsStr;

    static IntExtensions()
    {
        cachedInts = new string[150];
        cachedPointsStr = new string[10];
        for(int i = 0; i < cachedInts.Length; i++)
        {
            cachedInts[i] = i.ToString();
        }
        for (int i = 0; i < cachedPointsStr.Length; i++)
        {
            cachedPointsStr[i] = GetPointStr(i);
        }
    }

    public static string CachedString(this int i)
    {
        // Negative or 150+ values allocate a new string each call.
        if (i < cachedInts.Length && i > -1) return cachedInts[i];
        return i.ToString();
    }

    public static string CachedPointStr(this int i)
    {
        // For example, 7 returns the cached "+7", while 12 formats "+12" anew.
        if (i < cachedPointsStr.Length && i > -1) return cachedPointsStr[i];
        return GetPointStr(i);
    }

    private static string GetPointStr(int i)
    {
        return string.Format("+{0}", i);
    }
}
