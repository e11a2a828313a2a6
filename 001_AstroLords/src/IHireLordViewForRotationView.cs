/*
 * What the hire view tells the rotating lords view: the lord types on its positions, and when the
 * choice turns left or right.
 */
using System;
using System.Collections.Generic;

public interface IHireLordViewForRotationView
{
    List<EntityType> GetLordsOnPositions();

    event Action OnRotatedLeft;

    event Action OnRotatedRight;
}
