/*
 * Wraps a PopupListWithIcons to pick one currency from a list. Init fills the list with localized
 * names and icons, and the SelectedCurrency setter moves the shown selection. A choice made by the
 * user is stored and reported through SendMessage, with this gameObject as the argument. A flag
 * makes sure that changes made from code are not treated as user input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CurrencySelectionCombobox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string eventReceiverFunctionName;
		
	private CurrencyType _selectedCurrency;
	
	private List<CurrencyType> _availableCurrencies;
	
	private bool _inited;
	
	[SerializeField]
	private PopupListWithIcons currencyCombobox;
	
	/// <summary>
	/// Set while SelectedInd is assigned from code, so a change event raised during that assignment
	/// is ignored.
	/// </summary>
	private bool _changingSelectionProgramatically;
	
	public bool Inited{
		get{ return _inited; }
	}

	public CurrencyType SelectedCurrency
	{
		get{ return _selectedCurrency; }
		set
		{
			// An equal value is skipped only after the first assignment; the first one always
			// applies and marks the control as inited.
			if(_selectedCurrency == value && _inited)
				return;
			_inited = true;
			
			_selectedCurrency = value;
			UpdateShownCurrency(false);
		}
	}
	
	/// <summary>
	/// Init resets _inited, so the next SelectedCurrency assignment applies even if its value is
	/// unchanged.
	/// </summary>
	public void Init(CurrencyType selectedCurrency, List<CurrencyType> availableCurrencies = null)
	{
		_inited = false;
		
		_availableCurrencies = availableCurrencies;
		if(_availableCurrencies == null)
		{
			// Default choices are credits, deuterium and tritium, in that order.
			_availableCurrencies = new List<CurrencyType>();
			_availableCurrencies.Add(CurrencyType.CREDITS);
			_availableCurrencies.Add(CurrencyType.DEUTERIUM);
			_availableCurrencies.Add(CurrencyType.TRITIUM);
		}
		
		List<string> currencyNames = new List<string>();
		List<string> icons = new List<string>();
		
		for (int i = 0; i < _availableCurrencies.Count; i++) {
			currencyNames.Add(GetLocalizedCurrencyName(_availableCurrencies[i]));
			icons.Add(AtlasManager.GetCurrencyPicName(_availableCurrencies[i], false));
		}
		
		// IndexOf gives -1 when the currency is not in the list.
		currencyCombobox.SetItems(icons, currencyNames , _availableCurrencies.IndexOf(selectedCurrency));
		_selectedCurrency = selectedCurrency;
		UpdateShownCurrency(false);
	}
	
	private void UpdateShownCurrency (bool changedFromGUI)
	{
		if(!changedFromGUI)
		{
			_changingSelectionProgramatically = true;
			currencyCombobox.SelectedInd = _availableCurrencies.IndexOf(_selectedCurrency);
			_changingSelectionProgramatically = false;
		}
	}
	
	private void OnSelectedCurrencyChangedFromGUI()
	{
		if(_changingSelectionProgramatically)
			return;
		
		// The index maps back through _availableCurrencies, which has the same order as the items.
		_selectedCurrency = _availableCurrencies[currencyCombobox.SelectedInd];
		UpdateShownCurrency(true);
		
		if(eventReceiver != null)
			eventReceiver.SendMessage(eventReceiverFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Any currency without its own case uses the credits title.
	/// </summary>
	public static string GetLocalizedCurrencyName (CurrencyType currency)
	{		
		switch(currency)
		{
		case CurrencyType.CREDITS:
		default:
			return AstroLordsLocalization.getValue("SHOP_CREDIT_TITLE");
		case CurrencyType.DEUTERIUM:
			return AstroLordsLocalization.getValue("SHOP_DEUTERIUM_TITLE");
		case CurrencyType.TRITIUM:
			return AstroLordsLocalization.getValue("SHOP_TRITIUM_TITLE");
		}
		
	}
}
