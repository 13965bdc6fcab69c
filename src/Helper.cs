/*
 * Stateless math helpers for angles, intervals, easing, wrapping modulo, power-of-two bits and
 * shifting mesh triangle indices.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Helper
{
    public static bool IsInRange(float a, float aLength, float b, float bLength)
    {
        // True when [a - aLength, a + aLength] strictly encloses [b - bLength, b + bLength], e.g.
        // (0, 2, 0.5, 1) gives true.
        return a + aLength > b + bLength && a - aLength < b - bLength;
    }

    public static float SignedAngleTo360(float angle)
    {
        // Maps a signed angle to 0..360, e.g. -90 becomes 270.
        if (angle >= 0) return angle;
        return 360 + angle;
    }

    public static float VectorCircleNormalizedPos(Vector2 v, Vector2 circleUp)
    {
        // Fraction of a full turn from circleUp to v, in [0, 1).
        return Helper.SignedAngleTo360(Vector2.SignedAngle(circleUp, v)) / 360f;
    }

    public static float Smoothstep01(float x)
    {
        return x * x * (3 - 2 * x);
    }

    public static float ClosestFloat(float lenght, float value)
    {
        // Smallest multiple of value not below lenght, e.g. (1.1, 0.5) gives 3 * 0.5 = 1.5.
        return Mathf.CeilToInt(lenght / value) * value;
    }

    public static int Mod(int value, int mod)
    {
        int val = value % mod;
        // Wraps negatives, e.g. Mod(-1, 5) gives 4.
        if (val < 0) return mod + val;
        return val;
    }

    public static int SetBit(int bit)
    {
        // For example, bit 3 gives NextPowerOfTwo(2) = 2 and bit 5 gives 4.
        return Mathf.NextPowerOfTwo(bit - 1);
    }

    public static int GetBit(int value, int bit)
    {
        int a = Mathf.NextPowerOfTwo(bit);
        if ((a & value) != a) return 0;
        return 1;
    }

    //Update trianges in [tA, tB) from vA to vB moved by shift
    public static void UpdateTris(List<int> triangles, int tA, int tB, int vA, int vB, int shift)
    {
        for(;tA < tB; tA++)
        {
            // Indices already shifted are not hit again: with vA 10, vB 20 and shift 2, values 8
            // to 17 become 10 to 19.
            if (triangles[tA] >= vA - shift && triangles[tA] < vB - shift)
            {
                triangles[tA] += shift;
            }
        }
    }

    public static float Circumference(float r)
    {
        return Mathf.PI * 2 * r;
    }
}
