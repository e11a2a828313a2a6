/*
 * Base component that exposes Pool item and count pairs as start items.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class PoolStartItemsDescriptionAbstract : MonoBehaviour
{
    public abstract List<Pool.ItemCountPair> StartItemsDescription { get; }
}
