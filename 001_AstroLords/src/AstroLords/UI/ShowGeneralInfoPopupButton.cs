/*
 * Click handler that opens GeneralInfoPopup with a title and description localized from keys set
 * in the inspector, plus an icon sprite name.
 */
using UnityEngine;

namespace AstroLords.UI
{
	public class ShowGeneralInfoPopupButton : MonoBehaviour
	{
		#region Object Variables

		[SerializeField] private string _titleKey;
		[SerializeField] private string _titleDescriptionKey;
		[SerializeField] private string _icoName;

		#endregion

		#region Public methods

		public void OnClick()
		{
			GeneralInfoPopup.Show(AstroLordsLocalization.getValue(_titleKey),
				AstroLordsLocalization.getValue(_titleDescriptionKey),
				_icoName);
		}

		#endregion
	}
}
