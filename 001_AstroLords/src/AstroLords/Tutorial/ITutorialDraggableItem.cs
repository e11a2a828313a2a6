namespace AstroLords.Tutorial
{
    /// <summary>
    /// Marks a draggable item that tutorial steps may point at.
    /// </summary>
    public interface ITutorialDraggableItem
    {
    }
}
