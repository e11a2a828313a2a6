/*
 * Drives the payment-method popup. Start wires the close and help buttons, and OnEnable shows the
 * withdraw-tritium option only while a premium subscription is live. The public Open methods close
 * this popup through PopUpController and then open the next one. The static Show and
 * ShowTritiumConverterPopup open popups by resource path, so they need no instance.
 */
using UnityEngine;


using Assets.Scripts.AstroLords.Config;

namespace Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts
{
	public class PaymentMethodSelection : MonoBehaviour
	{
		#region Fields - Mono serialized

		[SerializeField]
		private UIEventListener _closeButton;
		[SerializeField]
		private GameObject _withdrawTritiumButtonParent;
		[SerializeField]
		private UIEventListener _helpButton;

		#endregion

		public static void Show()
		{
			PopUpController.Instance.showPopUp("DeuteriumExchangeGUI/PaymentMethodSelectionPopup");
		}

		private void Start()
		{
			_closeButton.onClick += ClosePopup;

			// The help button stays visible only when a help URL is configured, but its click
			// handler is attached either way.
			_helpButton.gameObject.SetActive(!string.IsNullOrEmpty(ConfigMaster.HelpWithPaymentsURL));
			_helpButton.onClick += OnWikiClicked;
		}

		private void Update()
		{

		}

		public void OpenTritiumToDeuteriumPopup()
		{
			// The current popup is closed before the converter opens, the same order
			// OpenWithdrawTritiumPopup uses.
			PopUpController.Instance.closePopup();
			ShowTritiumConverterPopup();
		}

		public static void ShowTritiumConverterPopup()
		{
			PopUpController.Instance.showPopUp("DeuteriumExchangeGUI/TritiumConverterPopup");
		}

		public void OpenWithdrawTritiumPopup()
		{
			PopUpController.Instance.closePopup();
			ControlPanel.OnWithdrawTritiumButtonClicked();
		}

		private void ClosePopup(GameObject go)
		{
			PopUpController.Instance.closePopup();
		}

		private void OnNotImplementedButtonClicked(GameObject go)
		{
			PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.FeatureInDevelopment);
		}

		private void OnWikiClicked(GameObject go)
		{
			EtceteraAndroid.showWebView(ConfigMaster.HelpWithPaymentsURL);
		}

		private void OnEnable()
		{
			var subs = Base.Logic.BaseModel.PremiumServices.GetPremiumSubscriptionService();

			// A null, expired or suspended subscription hides the withdraw button, and this is
			// rechecked on every enable.
			bool enabled = subs != null && !subs.Expired && !subs.IsSuspended;
			_withdrawTritiumButtonParent.SetActive(enabled);
		}
	}
}
