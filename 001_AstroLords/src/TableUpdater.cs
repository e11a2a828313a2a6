/*
 * On the completion callback, calls Reposition on each table in _internalTables, in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class TableUpdater : BaseBehaviour
{
	
	#region public properties

	#endregion

	#region private properties
	[SerializeField]
	private List<ExtendedUITable> _internalTables;
	#endregion

	public void onUnicalSectionTweenComplete()
	{
			foreach (ExtendedUITable uiTable in _internalTables)
			{
				uiTable.Reposition();
			}
	}
};
