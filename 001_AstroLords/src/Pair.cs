/*
 * Two values kept together.
 */
public class Pair<TFirst, TSecond>
{
    /// <summary>
    /// Both values are set once by the constructor and cannot be reassigned.
    /// </summary>
    public readonly TFirst First;
    public readonly TSecond Second;

    public Pair(TFirst first, TSecond second)
    {
        First = first;
        Second = second;
    }
}
