/*
 * Popup that previews applying a contract to an officer. Show opens it with the contract slot as
 * data. DataHasChanged replaces the two preview slot views with new ones built from the contract
 * and its officer, and writes a title that includes the officer name. Applying closes the popup
 * and then either sends a message in the hangar scene or sends a server request.
 */
using UnityEngine;
using AstroLords.Shop;
using AstroLords.Base.Buildings;

public class ContractApplyPopupView : BaseDataTypeObserverBehaviour<ContractSlot> {

	[SerializeField]ShopSlotView _identifiableItemPrefab;
	[SerializeField]UILabel _applyText;
	[SerializeField]Transform _contractsParent;
	[SerializeField]Transform _officersParent;
	[SerializeField]Color _officerNameColor;

	ShopSlotView _contractView;
	ShopSlotView _officerView;
	ContractSlot _contractSlot;

	public static void Show(ContractSlot contract) {
		PopUpController.Instance.showPopUpWithData("Hangar/PopupContractApply", contract);
	}

	protected override void DataHasChanged (string key, ContractSlot contractSlot)
	{
		// The popup's scale is reset to one on every data change.
		base.transform.localScale = Vector3.one;

		_contractSlot = contractSlot;
		// The contract slot and its officerSlot are read without checks, so the data must carry
		// both.
		ShopIdentifiableLot lotContract = new ShopIdentifiableLot(contractSlot.id, EntityType.Contract, Entity.EntityTypeToName(EntityType.Contract), contractSlot.delay, false);
		ShopIdentifiableLot lotOfficer = new ShopIdentifiableLot(contractSlot.officerSlot.id, EntityType.Officer, contractSlot.officerSlot.name, contractSlot.officerSlot.delayTime.Ticks, false);

		// Earlier previews are destroyed so repeated data changes do not stack views.
		if (null != _contractView) {
			Destroy(_contractView.gameObject);
		}
		
		if (null != _officerView) {
			Destroy(_officerView.gameObject);
		}
		
		_contractView = ClassUtils.Instantiate(_identifiableItemPrefab, false) as ShopSlotView;
		_contractView.transform.parent = _contractsParent;
		_contractView.transform.localScale = Vector3.one;
		_contractView.transform.localPosition = Vector3.zero;
		_contractView.Init(lotContract, false, null, null);
		// Disabling the collider makes the preview not clickable.
		_contractView.collider.enabled = false;
		
		_officerView = ClassUtils.Instantiate(_identifiableItemPrefab, false) as ShopSlotView;
		_officerView.transform.parent = _officersParent;
		_officerView.transform.localScale = Vector3.one;
		_officerView.transform.localPosition = Vector3.zero;
		_officerView.Init(lotOfficer, false, null, null);
		_officerView.collider.enabled = false;

		
		// The [rrggbb]...[-] markup is NGUI's inline colour, so only the officer name takes
		// _officerNameColor.
		_applyText.text = string.Format("{0} [{1}]{2}[-]", AstroLordsLocalization.getValue("HANGAR_USE_IT_CONTRACT_TITLE"), NGUITools.EncodeColor(_officerNameColor), lotOfficer.GetLocalizedName());
	}

	
	public void OnApplyPressed() {
		Close();
		if (Scene.CurrentSceneName == "hangar") {
			AppFacade.UiSendMessageReceiver.SendMessage("onApplyContractClick", _contractSlot, SendMessageOptions.DontRequireReceiver);
		} else {
			// Outside the hangar, the base, player and captain ids come from
			// CaptainPopup.Instance, which must hold a captain.
			StarbaseController.SendApplyContract(_contractSlot.officerSlot.id, _contractSlot.id, CaptainPopup.Instance.Captain.position.BaseId, CaptainPopup.Instance.Captain.PlayerId, CaptainPopup.Instance.Captain.Id, null);
		}
	}

	public void Close() {
		PopUpController.Instance.closePopup();
	}

}
