/*
 * Turns drag gestures on science tree items and queue slots into science actions. startDrag
 * decides whether a slot may be dragged, spawns a visual copy of it through the owning
 * ScienceController's factory and flags the slot. stopDrag removes that copy, clears the flag and
 * walks a chain of handlers, each acting only for one pairing of source and target area type and
 * forwarding to the ScienceUiController. The copy is kept in one field whose setter destroys the
 * previous copy.
 */
using AstroLords.Domain;
using AstroLords.Science;
using AstroLords.Domain.Base;
using UnityEngine;

namespace AstroLords.Science
{
	public class DragDropController : BaseInternalController<ScienceController>
	{
		private Transform _trDraggableObject;

		/// <summary>
		/// Assigning here destroys the GameObject of the copy currently held before storing the new
		/// value, so assigning null removes the visual copy.
		/// </summary>
		protected Transform trDraggableObject
		{
			get { return _trDraggableObject; }
			set 
			{ 
				if (null != _trDraggableObject)
				{
					MonoBehaviour.Destroy(_trDraggableObject.gameObject);
				}
				_trDraggableObject = value; 
			}
		}

		public DragDropController() 
			: base()
		{

		}
		
		public override void Init()
		{
			base.Init();
		}

		public bool startDrag(DragDropSlotItem slotItem)
		{
			bool started = isStartedDrag(slotItem);
			if (started)
			{
				// The copy is built from the slot's own transform and parented beside it, then
				// placed at the slot's local position so it sits over the original.
				trDraggableObject = controller.model.factory.createPrefab(slotItem.gameObject.transform, slotItem.transform.parent);
				trDraggableObject.localPosition = slotItem.gameObject.transform.localPosition;
				slotItem.isDraggable = true;
			}

			return started;
		}

		public bool stopDrag(DragDropSlotItem slotItem, DragDropSlotItem targetSlotItem)
		{
			// Runs before the null check, so the copy is removed even when no slot is passed.
			trDraggableObject = null;
			
			if (null == slotItem)
			{
				return true;
			}
			slotItem.isDraggable = false;

			// A drop outside any slot counts as the Empty area, which lets
			// handleRemoveScienceFromQueue take queue items dropped on nothing.
			DragDropScienceAreaType targetType = null == targetSlotItem ? DragDropScienceAreaType.Empty : targetSlotItem.type;

			// The || chain stops at the first handler returning true; for example a QueueItem
			// dropped on LearnAray fails the first three checks and is sent to learning by
			// handleStudyQueueScience.
			bool result = handleRemoveScienceFromQueue(slotItem, targetType);
			result = result || handleReplaceQueueItems(slotItem, targetType, targetSlotItem);
			result = result || handleStudyScience(slotItem, targetType);
			result = result || handleStudyQueueScience(slotItem, targetType);
			result = result || handleAddScienceInQueue(slotItem, targetType);
			result = result || handleAddScienceInQueueItem(slotItem, targetType);
			return result;
		}

		public bool isDragged(GameObject goDraggableObject)
		{
			return goDraggableObject.transform == _trDraggableObject;
		}
		
		public bool doubleClick(DragDropSlotItem slotItem)
		{
			return true;
		}
		
		private bool isStartedDrag(DragDropSlotItem slotItem)
		{
			// Queue items can always be dragged; tree items only when not closed, not expensive
			// and with an open link; any other area type cannot be dragged.
			if (slotItem.type == DragDropScienceAreaType.QueueItem)
			{
				return true;
			}
			
			if (slotItem.type == DragDropScienceAreaType.Item)
			{
				ScienceInfo science = slotItem.science;
				if (science.isClosed || science.isExpensive)
				{
					return false;
				}
				
				if (!science.isLinkOpen)
				{
					return false;
				}
				return true;
			}
			
			return false;
		}

		bool handleReplaceQueueItems(DragDropSlotItem slotItem, DragDropScienceAreaType targetType, DragDropSlotItem targetSlotItem)
		{
			// Source and target must both be queue items, so targetSlotItem is non-null here,
			// because a missing target maps to Empty.
			if (slotItem.type != DragDropScienceAreaType.QueueItem || targetType != slotItem.type)
			{
				return false;
			}

			controller.uiController.replaceSciencesInQueue(slotItem.scienceQueue, targetSlotItem.scienceQueue);
			return true;
		}

		bool handleRemoveScienceFromQueue(DragDropSlotItem slotItem, DragDropScienceAreaType targetType)
		{
			if (slotItem.type != DragDropScienceAreaType.QueueItem || (targetType != DragDropScienceAreaType.Empty && targetType != DragDropScienceAreaType.Item))
			{
				return false;
			}

			controller.uiController.removeScienceFromQueue(slotItem.scienceQueue);
			return true;
		}

		bool handleStudyScience(DragDropSlotItem slotItem, DragDropScienceAreaType targetType)
		{
			if (slotItem.type != DragDropScienceAreaType.Item || targetType != DragDropScienceAreaType.LearnAray)
			{
				return false;
			}

			controller.uiController.onLearnScienceClick(slotItem.science);
			return true;
		}

		bool handleStudyQueueScience(DragDropSlotItem slotItem, DragDropScienceAreaType targetType)
		{
			if (slotItem.type != DragDropScienceAreaType.QueueItem || targetType != DragDropScienceAreaType.LearnAray)
			{
				return false;
			}

			controller.uiController.onLearnScienceClick(slotItem.scienceQueue);
			
			return true;
		}

		bool handleAddScienceInQueue(DragDropSlotItem slotItem, DragDropScienceAreaType targetType)
		{
			if (slotItem.type != DragDropScienceAreaType.Item || !isQueue(targetType))
			{
				return false;
			}

			// The enum member's numeric value is passed as the queue index;
			// onAddScienceInQueueClick appends when that index is negative or not below the queue
			// length.
			return controller.uiController.onAddScienceInQueueClick(slotItem.science, (int)targetType);
		}

		bool handleAddScienceInQueueItem(DragDropSlotItem slotItem, DragDropScienceAreaType targetType)
		{
			if (slotItem.type != DragDropScienceAreaType.Item || targetType != DragDropScienceAreaType.QueueItem)
			{
				return false;
			}

			return controller.model.uiController.onAddScienceInQueueClick(slotItem.science);
		}
		
		private bool isItem(DragDropScienceAreaType type)
		{
			return type == DragDropScienceAreaType.Item || type == DragDropScienceAreaType.QueueItem;
		}

		private bool isQueue(DragDropScienceAreaType type)
		{
			// Relies on Queue1 to Queue4 being declared consecutively in the enum.
			return type >= DragDropScienceAreaType.Queue1 && type <= DragDropScienceAreaType.Queue4;
		}
	}
}
