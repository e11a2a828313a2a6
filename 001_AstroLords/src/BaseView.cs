/*
 * The serialized view part of a BaseTypeSceneController: the objects of the screen that its
 * controller shows, and what is let go when the controller goes away.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class BaseView : IDealloc
{
    public abstract GameObject[] getViewObjects { get; }

    public abstract void Dealloc();
}
