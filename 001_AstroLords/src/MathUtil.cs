/*
 * Number helpers not covered by Mathf or MathHlp.
 */
using System;

public static class MathUtil
{
    public static int sign(int value)
    {
        return Math.Sign(value);
    }

    public static long Max(long a, long b)
    {
        return Math.Max(a, b);
    }

    /// <summary>
    /// The angle in degrees brought into [0, 360): -30 becomes 330, 370 becomes 10.
    /// </summary>
    public static float clampAngle(float angle)
    {
        angle %= 360f;
        return angle < 0f ? angle + 360f : angle;
    }

    public static float clampAngle(double angle)
    {
        return clampAngle((float)angle);
    }
}
