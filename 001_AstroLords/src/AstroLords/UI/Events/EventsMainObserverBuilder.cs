/*
 * Forwards the model it is initialized with to its table builder, so initializing this view also
 * initializes the table.
 */
using UnityEngine;

namespace AstroLords.UI.Events
{
	public sealed class EventsMainObserverBuilder : BaseObserverBuilder<EventsModel>
	{
		[SerializeField]
		EventsTableObserverBuilder _tabBuilder;

		public override void InitWithModel(EventsModel model)
		{
			base.InitWithModel(model);
			_tabBuilder.InitWithModel(model);
		}
	}
}
