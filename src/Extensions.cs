/*
 * Small vector helpers that swap between the XZ plane and 2D, rotate, divide per component, and
 * find the top of a scaled transform.
 */
using UnityEngine;
using UnityEngine.Assertions;

public static class Vector3Extensions
{
    public static Vector2 XZ(this Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }

    public static Vector3 Div(this Vector3 a, Vector3 b)
    {
        return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }
}

public static class Vector2Extensions
{
    /// <summary>
    /// Rotates a quarter turn clockwise, e.g. (1, 0) becomes (0, -1).
    /// </summary>
    public static Vector2 Ortho(this Vector2 v)
    {
        return new Vector2(v.y, -v.x);
    }

    public static Vector3 X0Y(this Vector2 v)
    {
        return new Vector3(v.x, 0, v.y);
    }
}

public static class TransformExtensions
{
    /// <summary>
    /// Adds half the local Y scale to the position, e.g. scale y 0.15 lifts it by 0.075.
    /// </summary>
    public static Vector3 GetSurfacePosition(this Transform t)
    {
        return t.position + new Vector3(0, t.localScale.y / 2f);
    }
}
