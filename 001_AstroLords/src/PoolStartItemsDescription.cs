/*
 * Supplies the pool's start items directly from a list edited in the inspector.
 */
using System.Collections.Generic;

public class PoolStartItemsDescription : PoolStartItemsDescriptionAbstract
{
    public List<Pool.ItemCountPair> startItemsDescription;

    public override List<Pool.ItemCountPair> StartItemsDescription
    {
        get
        {
            return startItemsDescription;
        }
    }
}
