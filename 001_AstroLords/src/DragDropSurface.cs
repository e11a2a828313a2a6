/*
 * Receives NGUI drop notifications on a collider and passes them to onDrop subscribers. When one
 * construction panel is dropped on another, it sends a swap of their buildings' positions in the
 * shown base's queue.
 */
using UnityEngine;
using AstroLords.Base;
using AstroLords.Player;
using Base.GUI;

/// <summary>
/// Add this script to a collider that you want to have accept "Drag and Drop Item" scripts on top of it.
/// </summary>

[AddComponentMenu("NGUI/Examples/Drag and Drop Surface")]
public class DragDropSurface : MonoBehaviour
{
    public bool rotatePlacedObject = false;

	//метод, который будет дергаться при обработке IBuildingItem объекта
	public event System.Action<GameObject> onDrop;

	/// <summary>
	/// Notification sent when something is dropped on this object.
	/// </summary>

	void OnDrop (GameObject go)
	{
		if (onDrop != null)
			onDrop(go);

		if (gameObject.GetComponent<BuildingInConstructionPanel>()!=null)
		{
			var droppedObj = go.GetComponent<BuildingInConstructionPanel>();
			var sourceObj = gameObject.GetComponent<BuildingInConstructionPanel>();
			if (sourceObj!=null && sourceObj.Building !=null && droppedObj != null && droppedObj.Building != null)
			{
				var oldposition = 0;
				var newPosition = 0;
				// Looks up both building ids in the queue: dropping C's panel onto A's in queue
				// [A, B, C] gives old 0 and new 2. An id that is not found leaves its index at 0.
				for (var i=0;i< BaseView2.ShownBase.ConstructionLine.BuildingsInQueueCount;i++)
				{
					var buildingId = BaseView2.ShownBase.ConstructionLine.GetBuildingInQueue(i);
					
					if (buildingId == sourceObj.Building.Id)
					{
						oldposition = i;
					}
					else if (buildingId == droppedObj.Building.Id)
					{
						newPosition = i;
					}
				}
				
				ConstructionLineController.SendSwapItemsInQueue(oldposition,newPosition,BaseView2.ShownBaseId,BaseView2.ShownPlayer.Id);
			}
			
		}
	}
}
