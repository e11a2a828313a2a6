/*
 * An observer of a value of any type; on its own it only keeps the value in Data.
 */
public class DataObserverBehaviour : BaseDataObserverBehaviour
{
}
