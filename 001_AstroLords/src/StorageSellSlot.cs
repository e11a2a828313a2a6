/*
 * Displays one storage item offered for sale to the shop and works out its sell price. Each
 * SellSlotInfo subtype calls its own Build overload, which stores the info, picks a default
 * currency, draws the item's sprites or buff lines and fills the currency dropdown. The count
 * slider, the All button and the dropdown then recompute the price through SelectedAmountToSell,
 * which clones the info with the chosen quantity and passes it to ShopPricesConfig. Sprites a
 * Build keeps in fields are destroyed by the next Build of the same kind before new ones are
 * added.
 */
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.UI.Shop.Popup;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StorageSellSlot : UIBuilder
{
	/// <summary>
	/// The NGUI depth used for the weapon, minibot and microchip icon sprites; the bubble, card
	/// cover and card icon use 14, 15 and 16.
	/// </summary>
	private const int _depth = 13;

	public GameObject _clockSlot;

	public UILabel timeLabel;
	public GameObject buffDescriptionLabel;
	public GameObject buffValueLabel;
	public UISlicedSprite bg;
	public GameObject iconsParent;
	public UISlider CountSlider;
	public UILabel Count;
	public UILabel FinalPrice;
	public GameObject InputGO;
	public GameObject Footer;
	public GameObject _currencyIconGameObject;

	public UIPopupList currencyPopupList;
	
	private List<UISprite> _icons;
	private UISlicedSprite _cardCoverSprite;
	private UISlicedSprite _bubleSprite;
	private UISlicedSprite _weaponSprite;
	private SellSlotInfo _sellSlotInfo;
	private UISprite _slotIcon;
	private List<GameObject> _buffLabels = new List<GameObject>();

	private int _basePrice;
	private int _count;
	public CurrencyType Currency { get; private set; }


	readonly Vector3 _bubleScale = new Vector3 (60,60,1);
	readonly Vector3 _bublePosition = new Vector3 (0,0,0);

	readonly Vector3 _weaponIconScale = new Vector3 (60,60,1);
	readonly Vector3 _weaponIconPosition = new Vector3 (1,0,-100);
	readonly Vector3 _footerPosition = new Vector3 (150,-118,0);
	
	/// <summary>
	/// Before any Build there is no info to price, so nothing happens. Once built, enabling the
	/// slot resets the slider to zero and shows the price for that amount.
	/// </summary>
	public void OnEnable()
	{
		if (_sellSlotInfo == null)
		{
			return;
		}
		CountSlider.sliderValue = 0;
		UpdateFinalPrice (SelectedAmountToSell);
	}

	public void Build(BaseWeaponSellSlotInfo lotInfo)
	{
		Debug.LogWarning("Weapon slot sell was built!");
		_sellSlotInfo = lotInfo;
		Currency = GetDefaultCurrency ();
		WeaponConfigInfo config = WeaponConfig.Instance.GetConfig (lotInfo.SlotSubType);
		if (config != null)
		{
			Debug.LogWarning("Weapon is not null! " + config.type);
			if (_weaponSprite != null)
				NGUITools.Destroy(_weaponSprite.gameObject);
			
			_weaponSprite = NGUIToolsHelper.AddUISlicedSprite("weapon_ico_2",_weaponIconScale,_weaponIconPosition,gameObject,_depth);
			
			_weaponSprite.spriteName = Entity.EntityTypeToName(config.type);
			_weaponSprite.transform.localPosition = new Vector3(0,0,-20);
			
			if (_bubleSprite != null)
				NGUITools.Destroy(_bubleSprite.gameObject);
			
			// The bubble sprite name comes from kQuarterColors indexed by the weapon config's
			// sector.
			_bubleSprite = NGUIToolsHelper.AddUISlicedSprite(HangarConstants.kQuarterColors[config.sector],_bubleScale,_bublePosition,gameObject,14);
			// Calls OnEnable to reset the slider and price now that _sellSlotInfo and Currency are
			// set.
			OnEnable ();
			// Quantity + 1 steps let the slider stop on every whole count from 0 to Quantity: for
			// Quantity 4 the stops 0, 0.25 … 1 give counts 0 to 4.
			CountSlider.numberOfSteps = lotInfo.Quantity + 1;
			UpdateCurrencySelection();
		}
		else{
			Debug.Log("weaponType: " + lotInfo.SlotSubType + " not found in Weapons.configs");
		}
	}

	public void Build(MinibotSellSlotInfo  lotInfo)
	{
		_sellSlotInfo = lotInfo;
		Currency = GetDefaultCurrency ();
		if (_bubleSprite != null)
			NGUITools.Destroy(_bubleSprite.gameObject);
		if (_weaponSprite != null)
			NGUITools.Destroy(_weaponSprite.gameObject);
		
		_weaponSprite = NGUIToolsHelper.AddUISlicedSprite("weapon_ico_2",_weaponIconScale,_weaponIconPosition,gameObject,_depth);
		
		_weaponSprite.spriteName = lotInfo.IconName;
		_weaponSprite.transform.localPosition = new Vector3(0,0,-20);
		CountSlider.numberOfSteps = lotInfo.Quantity + 1;
		UpdateCurrencySelection();
	}

	public void Build(MicrochipSellSlotInfo lotInfo){
		_sellSlotInfo = lotInfo;
		Currency = GetDefaultCurrency ();
		if (_bubleSprite != null)
			NGUITools.Destroy(_bubleSprite.gameObject);
		if (_weaponSprite != null)
			NGUITools.Destroy(_weaponSprite.gameObject);
		
		_weaponSprite = NGUIToolsHelper.AddUISlicedSprite("weapon_ico_2",_weaponIconScale,_weaponIconPosition,gameObject,_depth);
	
		_weaponSprite.spriteName = lotInfo.IconName;
		_weaponSprite.transform.localPosition = new Vector3(0,0,-20);
		CountSlider.numberOfSteps = lotInfo.Quantity + 1;
		UpdateCurrencySelection();
	}

	public void Build(OfficerSellSlotInfo lotInfo)
	{
		_sellSlotInfo = lotInfo;
		Currency = GetDefaultCurrency ();
		// createBuffDescription also destroys the previous card icon through clearBuffViews, so it
		// has to run before the new slotIcon is stored.
		createBuffDescription (lotInfo.buffs);
		createIcons (lotInfo.BuffConfigs);

		if (_cardCoverSprite != null)
			NGUITools.Destroy(_cardCoverSprite.gameObject);

		string bgName = AstroLordsLocalization.getFormat ("cardCoverType_{0}_picture", lotInfo.cardCoverType.ToString());

		_cardCoverSprite = NGUIToolsHelper.AddUISlicedSprite (bgName,new Vector3 (77,117,1),new Vector3(0,0,0),gameObject,15);
		
		UISprite slotIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2",_weaponIconScale,_weaponIconPosition,gameObject,16);
		
		slotIcon.spriteName = lotInfo.IconName;
		slotIcon.transform.localPosition = new Vector3(0,15.8f,-20);

		_slotIcon = slotIcon;
		_clockSlot.SetActive (true);
		// lotInfo.time is read as a Windows file time and converted to local time; only hour,
		// minute and second are shown, without zero padding.
		DateTime date = DateTime.FromFileTime (lotInfo.time);
		timeLabel.text = date.Hour + ":" + date.Minute + ":" + date.Second;

		CountSlider.numberOfSteps = 0;
		UpdateCurrencySelection();
	}

	public void Build(ArtifactSellSlotInfo lotInfo)
	{
		_sellSlotInfo = lotInfo;
		Currency = GetDefaultCurrency ();
		createBuffDescription ( lotInfo.buffs);
		createIcons (lotInfo.BuffConfigs);

		if (_cardCoverSprite != null)
			NGUITools.Destroy(_cardCoverSprite.gameObject);

		string bgName = AstroLordsLocalization.getFormat ("cardCoverType_{0}_picture", lotInfo.cardCoverType.ToString());

		_cardCoverSprite = NGUIToolsHelper.AddUISlicedSprite (bgName,new Vector3 (77,117,1),new Vector3(0,0,0),gameObject,15);
		
		UISprite slotIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2",_weaponIconScale,_weaponIconPosition,gameObject,16);
		
		slotIcon.spriteName = lotInfo.IconName;
		slotIcon.transform.localPosition = new Vector3(0,15.8f,-20);
		
		_clockSlot.SetActive (false);

		_slotIcon = slotIcon;
		CountSlider.numberOfSteps = 0;
		UpdateCurrencySelection();
	}

	public void Build(ImproveSellSlotInfo lotInfo)
	{
		_count = 1;
		_sellSlotInfo = lotInfo;
		Currency = GetDefaultCurrency ();
		createBuffDescription ( lotInfo.buffs);
		createIcons (lotInfo.BuffConfigs);
		
		if (_cardCoverSprite != null)
			NGUITools.Destroy(_cardCoverSprite.gameObject);
		
		string bgName = AstroLordsLocalization.getFormat ("cardCoverType_{0}_picture", lotInfo.cardCoverType.ToString());
		
		_cardCoverSprite = NGUIToolsHelper.AddUISlicedSprite (bgName,new Vector3 (77,117,1),new Vector3(0,0,0),gameObject,15);
		
		UISprite slotIcon = NGUIToolsHelper.AddUISprite("weapon_ico_2",_weaponIconScale,_weaponIconPosition,gameObject,16);
		
		slotIcon.spriteName = lotInfo.IconName;
		slotIcon.transform.localPosition = new Vector3(0,15.8f,-20);
		_slotIcon = slotIcon;
		_clockSlot.SetActive (false);
		
		CountSlider.numberOfSteps = 0;
		UpdateCurrencySelection();
	}

	public void Build(ContractSellSlotInfo lotInfo)
	{
		// Contracts hide the quantity input and buff icons and show the contract picture, with the
		// clock moved below it showing the contract's delay.
		Footer.transform.localPosition = _footerPosition;
		InputGO.SetActive (false);
		_sellSlotInfo = lotInfo;
		Currency = GetDefaultCurrency ();
		iconsParent.SetActive (false);
		bg.spriteName = "contract_icon";
		_clockSlot.SetActive (true);
		_clockSlot.transform.localPosition = new Vector3 (0,-33,1);
		timeLabel.text = lotInfo.contractInfo.getFormatedDelayTime;
		CountSlider.numberOfSteps = 0;
		UpdateCurrencySelection();
	}

	/// <summary>
	/// Removes earlier labels, then adds a name label and a value label for each buff, 20 units
	/// apart: y is 22 for the first buff, 2 for the second and −18 for the third. A null list
	/// leaves the slot with no buff lines.
	/// </summary>
	private void createBuffDescription(List<BuffInfo> buffs){
		clearBuffViews ();

		if (buffs == null)
			return;

		float buffLabelHeight = 20;

		for(int i = 0; i < buffs.Count; i++){
			
			UILabel buffLabel = NGUITools.AddChild(gameObject,buffDescriptionLabel).GetComponent<UILabel>();
			buffLabel.gameObject.transform.localScale = new Vector3(15,15,1);
			buffLabel.gameObject.transform.localPosition = new Vector3(108,22 -(buffLabelHeight*i),1);
			buffLabel.text = AstroLordsLocalization.getFormat("predicate_{0}_description", buffs[i].name);
			_buffLabels.Add(buffLabel.gameObject);
			
			UILabel buffValueLabel = NGUITools.AddChild(gameObject,this.buffValueLabel).GetComponent<UILabel>();
			buffValueLabel.gameObject.transform.localScale = new Vector3(15,15,1);
			buffValueLabel.gameObject.transform.localPosition = new Vector3 (70, 22 - (buffLabelHeight * i), 1);
			buffValueLabel.text = AstroLordsLocalization.getFormat("{0}", buffs[i].getBuffValue);
			_buffLabels.Add(buffValueLabel.gameObject);
		}
	}

	private void createIcons(List<BuffConfig> data){

		// A null list returns before the footer, input and background are touched, so the slot
		// keeps its earlier layout.
		if (data == null)
			return;
		Footer.transform.localPosition = _footerPosition;
		InputGO.SetActive (false);
		bg.gameObject.SetActive (false);
		iconsParent.SetActive (true);
		findIcons ();

		List<StatisticsConfigInfo> configs = StatisticsConfigInfo.generateStatConfigsByBuffs (data);

		var placedIcons = 0;
		// Configs without an icon are skipped and placement stops at the number of icon sprites;
		// unused sprites are then disabled.
		foreach(var conf in configs)
		{
			if(string.IsNullOrEmpty(conf.icon) || placedIcons >= _icons.Count)
			{
				continue;
			}
			_icons[placedIcons].spriteName = conf.icon;
			_icons[placedIcons].enabled = true;
			placedIcons++;
		}
						
		for(var i = placedIcons; i < _icons.Count;++i)
		{
			_icons[i].enabled = false;
		}
	}
	
	private void clearBuffViews(){
		foreach(GameObject label in _buffLabels){
			if (label != null)
				NGUITools.Destroy(label);
		}
		_buffLabels.Clear();
		if (_slotIcon != null)
			NGUITools.Destroy(_slotIcon.gameObject);
		_slotIcon = null;
	}

	private void findIcons(){
		GameObject[] gameObjectIcons = iconsParent.recursiveChildsContainsName("item");
		// Sorting by name fixes the order the icon slots are filled in, whatever order the
		// hierarchy search returns.
		gameObjectIcons = gameObjectIcons.sortByString(x => x.name);
		_icons = new List<UISprite>();
		foreach(GameObject go in gameObjectIcons){
			_icons.Add(go.GetComponent<UISprite>());
		}
	}

	public void OnButtonAllClick()
	{
		// Setting the slider to 1 selects the full quantity; the price then updates through the
		// slider's change handler.
		CountSlider.sliderValue = 1f;
	}

	public void OnSliderChange()
	{
		if (_sellSlotInfo == null)
			return;

		UpdateFinalPrice (SelectedAmountToSell);
	}

	/// <summary>
	/// Truncates Quantity times slider value: Quantity 7 at 0.5 gives 3. As a side effect it stores
	/// the count in _count and writes it to the Count label. It returns a clone, so the stored
	/// info's quantity is never changed.
	/// </summary>
	public SellSlotInfo SelectedAmountToSell
	{
		get{
			if (_sellSlotInfo == null)
				return null;
			_count = (int)(_sellSlotInfo.Quantity * CountSlider.sliderValue);
			Count.text = _count.ToString ();
			SellSlotInfo returnValue = _sellSlotInfo.Clone ();
			returnValue.Quantity = _count;
			return returnValue;
		}
	}


	private void UpdateFinalPrice(SellSlotInfo slotInfo)
	{

		FinalPrice.text = ShopPricesConfig.GetSellToShopPrice(slotInfo).GetPriceInCurrency(Currency).ToString();
	}



	/// <summary>
	/// Credits take priority, then deuterium; if neither is positive, tritium is returned even when
	/// its price is zero.
	/// </summary>
	private CurrencyType GetDefaultCurrency()
	{
		EntityContainer cost =_sellSlotInfo.GetPrice();
		if (cost.Credits > 0)
			return CurrencyType.CREDITS;
		if (cost.Deuterium > 0)
			return CurrencyType.DEUTERIUM;
		
		return CurrencyType.TRITIUM;
	}

	/// <summary>
	/// Only currencies with a positive price are listed, in the order credits, deuterium, tritium.
	/// </summary>
	private void UpdateCurrencySelection()
	{
		currencyPopupList.items.Clear ();
		EntityContainer cost =_sellSlotInfo.GetPrice();
		if(cost.Credits > 0)
			currencyPopupList.items.Add (AstroLordsLocalization.getValue("SHOP_CREDIT_TITLE"));
		if (cost.Deuterium > 0)
			currencyPopupList.items.Add (AstroLordsLocalization.getValue("SHOP_DEUTERIUM_TITLE"));
		if (cost.Tritium > 0)
			currencyPopupList.items.Add (AstroLordsLocalization.getValue("SHOP_TRITIUM_TITLE"));
	}

	/// <summary>
	/// The old icon's scale, position and depth are read before it is destroyed, so the new icon
	/// takes its place. The item is matched against the localized titles; an unmatched item leaves
	/// Currency unchanged and the sprite name empty.
	/// </summary>
	void OnSelectionChange(string item)
	{
		Vector3 scale = _currencyIconGameObject.transform.localScale;
		Vector3 position = _currencyIconGameObject.transform.localPosition;
		int  depth =  _currencyIconGameObject.GetComponent<UISprite> ().depth;
		if(_currencyIconGameObject != null)
			NGUITools.Destroy(_currencyIconGameObject);
		string bgName = string.Empty;
		if (item.Equals(AstroLordsLocalization.getValue("SHOP_CREDIT_TITLE")))
		{
			bgName = "credits_ico";
			Currency = CurrencyType.CREDITS;
		} 
		else if (item.Equals(AstroLordsLocalization.getValue("SHOP_DEUTERIUM_TITLE")))
		{
			bgName = "deyteriy_icon-smal";
			Currency = CurrencyType.DEUTERIUM;
		} 
		else if (item.Equals(AstroLordsLocalization.getValue("SHOP_TRITIUM_TITLE")))
		{
			bgName = "tritiy-icon";
			Currency = CurrencyType.TRITIUM;
		}
		_currencyIconGameObject = NGUIToolsHelper.AddUISlicedSprite (bgName, scale, position, currencyPopupList.gameObject, depth).gameObject;
		UpdateFinalPrice (SelectedAmountToSell);
	}
}
