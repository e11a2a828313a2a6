/*
 * A failure of an observer while it showed data that the binding passed to it.
 */
using System;

public class ObserverException : Exception
{
    public ObserverException(string message)
        : base(message)
    {
    }

    public ObserverException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
