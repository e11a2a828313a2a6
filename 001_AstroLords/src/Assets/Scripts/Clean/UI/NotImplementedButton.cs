/*
 * On click, through NGUI's OnClick message, opens an alert for the feature-in-development error
 * code with no format arguments.
 */
using UnityEngine;

namespace Assets.Scripts.Clean.UI
{
	/// <summary>
	/// Used to show a message, which tells, that a given feature is not implemented.
	/// </summary>
	public class NotImplementedButton : MonoBehaviour
	{
		/// <summary>
		/// Если кнопка нажата, то показать сообщение
		/// </summary>
		void OnClick()
		{
			PopUpController.Instance.showAlertWithMessageKey(
				Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.FeatureInDevelopment, new object[0]);
		}
	}
}
