/*
 * Drop area kinds for science drag-and-drop: four queues, items, a learn area and empty.
 */
namespace AstroLords.Science
{
	public enum DragDropScienceAreaType
	{
	    Queue1,
		Queue2,
		Queue3,
		Queue4,
		QueueItem,
		Item,
		LearnAray,
		Empty
	}
}
