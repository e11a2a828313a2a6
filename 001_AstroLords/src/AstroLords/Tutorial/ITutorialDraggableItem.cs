using UnityEngine;

namespace AstroLords.Tutorial
{
    public interface ITutorialDraggableItem
    {
    }
}
