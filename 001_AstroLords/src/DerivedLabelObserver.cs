/*
 * Label observer that puts localized text from the _lineBeginning key in front of the
 * base-converted value when that key is set.
 */
using UnityEngine;

public class DerivedLabelObserver : LabelObserverBehaviour 
{
	#region Fields
	[SerializeField]
	private string _lineBeginning;
	#endregion

	#region Overriden methods
	protected override string ConvertValue(object objValue)
	{
		// No text is produced until every config is downloaded, so null is returned until then.
		if (!AppFacade.ConfigController.IsDownloadedAllConfigs)
		{
			return null;
		}

		string result = string.Empty;
		Debug.LogError("Not implem");
		if (_lineBeginning != string.Empty)
		{
			return string.Format("{0} {1} / {2}", AstroLordsLocalization.getValue(_lineBeginning), base.ConvertValue(objValue), result);
		}

		return string.Format("{0} / {1}", base.ConvertValue(objValue), result);
	}
	#endregion
}
