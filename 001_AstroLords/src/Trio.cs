/*
 * Three values kept together.
 */
public class Trio<TFirst, TSecond, TThird>
{
    /// <summary>
    /// Readonly, so each Trio keeps the three values its constructor was given.
    /// </summary>
    public readonly TFirst First;
    public readonly TSecond Second;
    public readonly TThird Third;

    public Trio(TFirst first, TSecond second, TThird third)
    {
        First = first;
        Second = second;
        Third = third;
    }
}
