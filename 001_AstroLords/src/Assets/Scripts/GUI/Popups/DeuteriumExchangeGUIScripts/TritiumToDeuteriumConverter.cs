/*
 * Lets the player choose an amount of tritium to convert into deuterium. OnEnable loads the rate
 * and the stock and resets the amount to zero. The plus/minus buttons, the text input and the
 * slider all write _tritiumToSell, keep it within 0..stock, and call UpdateView to refresh the
 * labels, the input and the slider. OK sends the amount to the server and closes the popup; the
 * player's counts change only when the response arrives without an error.
 */
using System;
using UnityEngine;


using Assets.Scripts.AstroLords.Config;
namespace Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts
{
	public class TritiumToDeuteriumConverter : MonoBehaviour
	{
		#region Fields - Mono serialized

		[SerializeField]
		private UIEventListener _closeButton;
		[SerializeField]
		private UIEventListener _okButton;

		[SerializeField]
		private UILabel _tritiumStockLabel;
		[SerializeField]
		private UILabel _deuteriumStockLabel;
		[SerializeField]
		private UILabel _tritiumToSellLabel;
		[SerializeField]
		private UILabel _deuteriumToBuyLabel;
		[SerializeField]
		private UILabel _tritiumToDeuteriumRateLabel;

		[SerializeField]
		private UIInput _inputText;

		[SerializeField]
		private UISlider _slider;

		[SerializeField]
		private PlusMinusBehaviourWithAcceleration _plusMinus;

		#endregion

		#region Fields
		/// <summary>
		/// Tritium owned when the popup was enabled; it bounds _tritiumToSell and sets the number
		/// of slider steps.
		/// </summary>
		private int _tritiumStock;
		private int _tritiumToSell;

		/// <summary>
		/// Starts at -1 and is replaced by the configured factor in OnEnable.
		/// </summary>
		private float _rate = -1f;
		#endregion

		private void Awake()
		{
			_plusMinus.Subscribe(PlusSliderPosition, MinusSliderPosition);
		}

		private void Start()
		{
			_closeButton.onClick += ClosePopup;
			_okButton.onClick += OnOkButtonClick;
		}

		private void OnEnable()
		{
			_tritiumToSell = 0;
			_rate = ConfigCurrencyExchange.Instance.GetFactor(EntityType.Tritium, EntityType.Deuterium);
			_tritiumStock = global::AstroLords.Player.PlayerModel.CurrPlayer.EntitiesCount(EntityType.Tritium);
			if (_tritiumStockLabel != null)
			{
				_tritiumStockLabel.text = _tritiumStock.ToString();
			}

			if (_deuteriumStockLabel != null)
			{
				_deuteriumStockLabel.text = global::AstroLords.Player.PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium).ToString();
			}

			int tritium, deuterium;
			ConfigCurrencyExchange.Instance.GetRate(EntityType.Tritium, EntityType.Deuterium, out tritium, out deuterium);
			_tritiumToDeuteriumRateLabel.text = string.Format("{0} : {1}", tritium, deuterium);
			// One step per whole unit plus zero: with 5 tritium the slider has 6 positions, 0
			// through 5.
			_slider.numberOfSteps = _tritiumStock + 1;

			UpdateView();
		}

		private void Update()
		{
		}

		private void UpdateView()
		{
			_tritiumToSellLabel.text = _tritiumToSell.ToString();
			int boughtDeuterium = GetBoughtDeuterium(_tritiumToSell);
			_deuteriumToBuyLabel.text = boughtDeuterium.ToString();

			// The stock labels preview the balances after conversion. With 10 tritium, rate 0.5
			// and 3 selected, tritium shows 7 and deuterium rises by floor(1.5) = 1.
			if (_tritiumStockLabel != null)
			{
				_tritiumStockLabel.text = (_tritiumStock - _tritiumToSell).ToString();
			}

			if (_deuteriumStockLabel != null)
			{
				_deuteriumStockLabel.text =
					(global::AstroLords.Player.PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium) + boughtDeuterium).ToString();
			}

			if (_inputText != null)
			{
				_inputText.text = _tritiumToSellLabel.text;
			}

			UpdateSlider();
		}

		private int GetBoughtDeuterium(int tritiumToSell)
		{
			// Rounds down, so a partial unit is never shown or credited: 7 tritium at rate 0.3
			// gives floor(2.1) = 2.
			return Mathf.FloorToInt(tritiumToSell * _rate);
		}

		private void ClosePopup(GameObject go)
		{
			PopUpController.Instance.closePopup();
		}

		private void OnOkButtonClick(GameObject go)
		{
			if (_inputText != null)
			{
				// Parsing the typed text first makes an amount count even if it was typed but not
				// submitted; unparsable text keeps the previous amount.
				OnTritiumInput( _inputText.text);
			}

			int tritiumToSell = _tritiumToSell;
			AstroLords.Net.NetworkCommandsProcessor.Instance.SendConverTritiumToDeuterium(tritiumToSell, (response, request) => { OnConvertResponse(response, tritiumToSell); });
			ClosePopup(null);
		}

		private void OnConvertResponse(Astrolords.Datatypes.CommandData response, int tritium)
		{
			if (Assets.Scripts.AstroLords.Net.NetworkCommandsProcessor.ShowErrorIfExists(response))
				return;

			// Balances change locally only after an error-free response, and they use the same
			// floor rule as the preview.
			global::AstroLords.Player.PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Tritium, tritium);
			global::AstroLords.Player.PlayerModel.CurrPlayer.AddToEntitiesCount(EntityType.Deuterium, GetBoughtDeuterium(tritium));
		}

		private void UpdateSlider()
		{
			// With no stock the slider is pinned to 0, so nothing is divided by zero.
			if (_tritiumStock > 0)
			{
				_slider.sliderValue = (float)_tritiumToSell / _tritiumStock;
			}
			else
			{
				_slider.sliderValue = 0;
			}
		}

		private void PlusSliderPosition(int delta)
		{
			if (_tritiumStock == 0)
				return;

			_tritiumToSell += delta;
			_tritiumToSell = Mathf.Clamp(_tritiumToSell, 0, _tritiumStock);

			UpdateView();
		}

		private void MinusSliderPosition(int delta)
		{
			if (_tritiumStock == 0)
				return;

			_tritiumToSell -= delta;
			_tritiumToSell = Mathf.Clamp(_tritiumToSell, 0, _tritiumStock);

			UpdateView();
		}

		private void OnSubmit(string inputString)
		{
			OnTritiumInput(inputString);
		}

		public void OnInputKeyPressed()
		{
			OnTritiumInput(_inputText.text);
		}

		private void OnTritiumInput(string inputString)
		{
			int result = 0;
			if (!int.TryParse(inputString, out result))
				return;
			else
			{
				int valueToSet = 0;
				// Out-of-range input is clamped rather than rejected: typing 50 with 20 in stock
				// selects 20, and -3 selects 0.
				if (result > _tritiumStock)
				{
					valueToSet = _tritiumStock;
				}
				else if (result < 0)
				{
					valueToSet = 0;
				}
				else
				{
					valueToSet = result;
				}

				_tritiumToSell = valueToSet;
				UpdateView();
				return;
			}
		}

		private void OnTritiumConverterSliderChanged(float value)
		{
			// Maps the 0..1 slider value back to a whole amount: 0.4 with 10 in stock gives
			// RoundToInt(0.4 / 0.1) = 4.
			_tritiumToSell = Mathf.RoundToInt(value / (1f / _tritiumStock));
			UpdateView();
		}

		public static void Show()
		{
		}
	}
}
