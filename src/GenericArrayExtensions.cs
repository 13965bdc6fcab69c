/*
 * Array helpers that return a biased random matching index or a random element, and iterate with
 * the index.
 */
using UnityEngine;
using System;

public static class GenericArrayExtensions
{
    /// <summary>
    /// Each match returns at once with odds of one half; otherwise it may replace the fallback
    /// index. Earlier matches are favoured. The result is -1 for an empty array or when nothing
    /// matches.
    /// </summary>
    public static int GetRandomByParameter<T>(this T[] array, Func<T, bool> predicate)
    {
        int firstTrue = -1;

        for (int i = 0; i < array.Length; i++)
        {
            if (predicate(array[i]) && UnityEngine.Random.value < 0.5f)
            {
                return i;
            }
            else if (predicate(array[i]))
            {
                if (firstTrue == -1 || UnityEngine.Random.value < 0.5f) firstTrue = i;
            }
        }

        return firstTrue;
    }

    /// <summary>
    /// The array must be non-empty, since an empty one still reads index 0.
    /// </summary>
    public static T GetRandom<T>(this T[] array)
    {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    public static void Foreach<T>(this T[] array, Action<T, int> action)
    {
        for (int i = 0; i < array.Length; i++)
        {
            action(array[i], i);
        }
    }
}
