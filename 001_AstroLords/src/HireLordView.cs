/*
 * Popup for hiring a new lord. The popup data flag marks the selection as mandatory. On each data
 * change it copies seven lord types into a ring, rotates it randomly and fills the carousel, with
 * ring index 3 as the selected lord. The selected lord drives the description, the premium ship
 * and the leadership skills unique to that type. RotateLeft and RotateRight shift the ring,
 * refresh the display and raise events for a rotation view and other listeners, and HireLord
 * validates the typed name, sends the hire request and closes on success.
 */
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.UI;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using System.Collections.Generic;

public class HireLordView : BaseDataTypeObserverBehaviour<bool>, IHireLordViewForRotationView
{
	[SerializeField]
	private List<UISprite> _lordsPositionsIcons;
	[SerializeField]
	private List<UILabel> _lordsPositionsTypeNames;
	[SerializeField]
	private GeneralRotationView _generalRotationView;

	[SerializeField]
	private GameObject _closeButton;

	[SerializeField]
	private UILabel _typeTitle;

	[SerializeField]
	private UILabel _shipTitle;

	[SerializeField]
	private UILabel _classDescription;

	[SerializeField]
	private UILabel _weaponSkillsCount;

	[SerializeField]
	private UILabel _leadershipSkillsCount;

	[SerializeField]
	private UILabel _pilotingSkillsCount;

	[SerializeField]
	private UILabel _premiumShipName;

	[SerializeField]
	private UISprite _premiumShipPic;

	[SerializeField]
	private List<UILabel> _uniqueSkillNames;

	[SerializeField]
	private List<UISprite> _uniqueSkillIcons;

	[SerializeField]
	private UIInput _lordNameInput;

	[SerializeField]
	private TweenAlpha _lordNameInputTween;

	[SerializeField]
	private UIViewport _shipCameraViewport;

	[SerializeField]
	private Transform _modelHolder;

	private GameObject _shipModel;

	/// <summary>
	/// Current ring order of lord types, rebuilt from the accessible list on every data change.
	/// </summary>
	private List<EntityType> _lordsOnPositions;

	private List<EntityType> _accessibleLordTypes = new List<EntityType>
	{
		EntityType.Warrior,
		EntityType.Spier,
		EntityType.Navigator,
		EntityType.Operative,
		EntityType.Defender,
		EntityType.Cyborg,
		EntityType.Scientist
	};

	private List<SkillConfigInfo> _uniqueSkills;

	public static event System.Action OnHireLordShown;
	public static event System.Action OnRotateLordPressed;
	public static event System.Action OnHireLordChosen;


	/// <summary>
	/// The rotation view reads the ring order through this interface, and its rotation events are
	/// raised only from RotateLeft and RotateRight.
	/// </summary>
	List<EntityType> IHireLordViewForRotationView.GetLordsOnPositions()
	{
		return _lordsOnPositions;
	}

	private event System.Action _onRotatedLeft;
	event System.Action IHireLordViewForRotationView.OnRotatedLeft
	{
		add { _onRotatedLeft += value; }
		remove { _onRotatedLeft -= value; }
	}

	private event System.Action _onRotatedRight;
	event System.Action IHireLordViewForRotationView.OnRotatedRight
	{
		add { _onRotatedRight += value; }
		remove { _onRotatedRight -= value; }
	}

	public static void Show(bool mandatoryGeneralSelection)
	{
		// Set before the popup opens, including on the delayed path, and cleared only by Close.
		WasShown = true;
		var path = "Arena/HireLordView";
		// On low memory all popups are closed first, and the open is deferred 0.7 seconds before
		// also waiting for popup initialization.
		if (QualityResourcesController.LowOnMemory)
		{
			PopUpController.Instance.closeAllPopups();
			MonoBehaviourInstance.ExecuteAfterDelay(0.7f, () =>
			{
				GameController.Instance.WaitForPopupsInitedAndCall(() =>
				{
					PopUpController.Instance.showPopUpWithData(path, mandatoryGeneralSelection);
				});
			});
		}
		else
		{
			GameController.Instance.WaitForPopupsInitedAndCall(
				() => { PopUpController.Instance.showPopUpWithData(path, mandatoryGeneralSelection); });
		}
	}

	public static bool WasShown { get; private set; }


	/// <summary>
	/// Middle of the seven ring positions; the display refresh and HireLord read the chosen lord
	/// from here.
	/// </summary>
	private EntityType SelectedLord
	{
		get { return _lordsOnPositions[3]; }
	}

	void Start()
	{

	}

	void Update()
	{
		// Runs every frame: the name input pulses while its label still shows the invitation text
		// and stops once something else is typed.
		SetTweenEnabled(_lordNameInput.label.text == AstroLordsLocalization.getValue("GENERAL_NAME_INPUT_INVITATION"));
	}

	protected override void DataHasChanged(string key, bool mandatorySelection)
	{
		transform.localScale = Vector3.one;
		base.DataHasChanged(key, mandatorySelection);

		_lordsOnPositions = new List<EntityType>();
		foreach (var type in _accessibleLordTypes)
		{
			_lordsOnPositions.Add(type);
		}

		UpdateLordPositions();

		// A mandatory selection hides the close button.
		_closeButton.gameObject.SetActive(!mandatorySelection);

		_lordNameInput.maxChars = ConfigLord.NameMaxLength;

		// Integer Range(1, 7) returns 1 to 6, and the loop runs one more time than that, giving 2
		// to 7 left rotations; with seven types, 7 rotations lands back on the starting order.
		// Each rotation refreshes the display and raises its events.
		var rotations = UnityEngine.Random.Range(1, 7);
		for (int i = 0; i <= rotations; i++)
		{
			RotateLeft();
		}

		if (OnHireLordShown!=null)
		{
			OnHireLordShown();
		}
	}

	private void UpdateLordPositions()
	{
		// Icons are indexed by ring position, so the icon list must hold at least as many entries
		// as the ring; type-name labels are filled only where one exists.
		for (var i = 0; i < _lordsOnPositions.Count; i++)
		{
			_lordsPositionsIcons[i].spriteName =
				AtlasManager.GetLordIconFullHeight(_lordsOnPositions[i]);
            if (!AppGlobalVariables.MobileUI)
            {
                _lordsPositionsIcons[i].MakePixelPerfect();
                // At resource quality index 0 the pixel-perfect size is doubled.
                if (QualityResourcesController.GetCurrResourceQualityInd()==0)
                {
                    _lordsPositionsIcons[i].transform.localScale*= 2;
                }
                _lordsPositionsIcons[i].MarkAsChanged();
            }

			if (_lordsPositionsTypeNames.Count > i)
			{
				_lordsPositionsTypeNames[i].text = LordInfo.GetLocalizedTypeName(_lordsOnPositions[i]);
			}
		}

		if (_typeTitle != null)
		{
			_typeTitle.text = LordInfo.GetLocalizedTypeName(SelectedLord);
		}
		_classDescription.text = LordInfo.GetLocalizedTypeDescription(SelectedLord);
		if (_shipTitle != null)
		{
			_shipTitle.text =
				string.Format(
					AstroLordsLocalization.getValue("HIRE_LORD_SHIP_TITLE"),
					ConfigGeneralPresets.Instance.Presets[SelectedLord].FirstPremiumShipInd.ToString()
				);
		}

		_uniqueSkills = new List<SkillConfigInfo>();
		// A leadership skill counts as unique when its accessible lord list holds exactly one
		// type, the selected one.
		foreach (var skill in SkillConfig.Instance.GetSkillsByCategory(TreeSkillCategory.LEADERSHIP).skillConfigs.Values)
		{
			if (skill.AccessibleLordTypes.Contains(SelectedLord)
				&& skill.AccessibleLordTypes.Count == 1)
			{
				_uniqueSkills.Add(skill);
			}
		}

		// Names and icons are filled in parallel, so the icon list must be at least as long as the
		// name list; slots beyond the found skills are blanked and their icons hidden.
		for (var i = 0; i < _uniqueSkillNames.Count; i++)
		{
			if (i < _uniqueSkills.Count)
			{
				_uniqueSkillNames[i].text = _uniqueSkills[i].GetLocalizedTitle();
                _uniqueSkillIcons[i].spriteName = _uniqueSkills[i].GetLocalizedPicName(false);
                _uniqueSkillIcons[i].gameObject.SetActive(true);
            }
			else
			{
				_uniqueSkillNames[i].text = string.Empty;
				_uniqueSkillIcons[i].gameObject.SetActive(false);
			}
		}

		var pilotSkills = SkillConfig.Instance.GetSkillsByCategory(TreeSkillCategory.PILOT);
		// The first premium ship of the selected lord's preset supplies the name and picture, with
		// the picture clamped relative to 260 by 130.
		var ship = ConfigGeneralPresets.Instance.Presets[SelectedLord].PremiumShips[0];
		_premiumShipName.text = AstroLordsLocalization.getFormat("SHIPS_{0}_DESCRIPTION", ship.ToString());
		AtlasManager.SetNeedImageForShip(ship, _premiumShipPic);
		_premiumShipPic.MakePixelPerfect();
		NGUIUtils.ClampSpriteScaleRelatively(_premiumShipPic, 260f, 130f, false);
    }

	public void OnUniqueSkill1Clicked()
	{
		ShowUniqueSkillPopup(0);
	}

	public void OnUniqueSkill2Clicked()
	{
		ShowUniqueSkillPopup(1);
	}

	public void OnUniqueSkill3Clicked()
	{
		ShowUniqueSkillPopup(2);
	}

	public void OnUniqueSkill4Clicked()
	{
		ShowUniqueSkillPopup(3);
	}

	public void OnUniqueSkill5Clicked()
	{
		ShowUniqueSkillPopup(4);
	}

	public void ShowUniqueSkillPopup(int i)
	{
		// Clicks on slots without a skill are ignored; found skills are shown at level 1.
		if (_uniqueSkills.Count <= i) 
		{
			return;
		}

		var skillConfigInfo = _uniqueSkills[i];
		ShowSkillInfo(skillConfigInfo, 1);
	}

	public static void ShowSkillInfo(SkillConfigInfo skillConfig, int level)
	{
		var description = skillConfig.GetDescription;

		GeneralInfoPopup.ShowSkill(skillConfig.GetLocalizedTitle(), description, skillConfig.GetLocalizedPicName(false));
	}

	private void SetSkillsLearnedPointsCount(TreeSkillCategory category, UILabel countLabel)
	{
		// Sums, over the preset's learned skills of the given category, the points needed to reach
		// each learned level; e.g. two skills needing 3 and 5 points give 8.
		var learnedSkills = ConfigGeneralPresets.Instance.Presets[SelectedLord].LearnedSkillsByType[category];
		var totalPoints = 0;
		foreach (var skillInfo in learnedSkills)
		{
			totalPoints += skillInfo.GetConfig().GetTotalSkillPointsToReachLevel(skillInfo.Level);
		}

		countLabel.text = totalPoints.ToString();
	}

	public void updateShip(ShipType ship)
	{
		// The previous model is destroyed before the path is built, so an unknown ship type leaves
		// no model shown.
		if (null != _shipModel)
		{
			Destroy(_shipModel);
		}

        // The prefab path is "Ships/Hangar/" plus the ship name, with a "_PREM" suffix for premium
        // variants.
        string shipObjectPath = "Ships/Hangar/";
		switch (ship)
		{
			case (ShipType.ATLANTIS):
				shipObjectPath += "ATLANTIS";
				break;
			case (ShipType.PREMIUM_ATLANTIS):
                shipObjectPath += "ATLANTIS_PREM";
				break;
			case (ShipType.BATTLESHIP):
                shipObjectPath += "BATTLESHIP";
				break;
			case (ShipType.PREMIUM_BATTLESHIP):
                shipObjectPath += "BATTLESHIP_PREM";
				break;
			case (ShipType.CRUISER):
                shipObjectPath += "CRUISER";
				break;
			case (ShipType.PREMIUM_CRUISER):
                shipObjectPath += "CRUISER_PREM";
				break;
			case (ShipType.DESTROYER):
                shipObjectPath += "DESTROYER";
				break;
			case (ShipType.PREMIUM_DESTROYER):
                shipObjectPath += "DESTROYER_PREM";
				break;
			case (ShipType.FRIGATE):
                shipObjectPath += "FRIGATE";
				break;
			case (ShipType.PREMIUM_FRIGATE):
                shipObjectPath += "FRIGATE_PREM";
				break;
			case (ShipType.SCOUT):
                shipObjectPath += "SCOUT";
				break;
			case (ShipType.PREMIUM_SCOUT):
                shipObjectPath += "SCOUT_PREM";
				break;
			case (ShipType.TITAN):
                shipObjectPath += "TITAN";
				break;
			case (ShipType.PREMIUM_TITAN):
                shipObjectPath += "TITAN_PREM";
				break;
			default:
				Debug.LogError("Could not find ship prefab of type " + ship.ToString());
				return;
		}

		_shipModel = ClassUtils.Instantiate(DLC.Load(shipObjectPath, "ShipsHangar") as GameObject, Vector3.zero, Quaternion.identity) as GameObject;
		// The loaded ship is moved to the "3d GUI" layer, parented under the model holder and
		// centered at its origin.
		if (_shipModel != null)
		{
			_shipModel.SetLayerRecursively(LayerMask.NameToLayer("3d GUI"));			
			_shipModel.transform.parent = _modelHolder;
			_shipModel.transform.localPosition = Vector3.zero;
		}
	}

	public void Close()
	{
		WasShown = false;
		PopUpController.Instance.closePopup();
	}

	public void HireLord()
	{
		if (!ValidateGeneralName(_lordNameInput.text))
		{
			return;
		}

		// Chosen listeners are notified right after the request is sent, before any response
		// arrives; only a successful response closes the popup.
		GeneralController.SendHireNewCaptain(SelectedLord, _lordNameInput.text, OnHireLordResponse);

		if (OnHireLordChosen != null)
		{
			OnHireLordChosen();
		}
	}

	private void OnHireLordResponse(bool success)
	{
		if (success)
		{
			Close();
		}
	}

	private bool ValidateGeneralName(string generalName)
	{
		// The invitation text counts as empty, so a name left at the placeholder is rejected with
		// an alert.
		if (generalName == AstroLordsLocalization.getValue("GENERAL_NAME_INPUT_INVITATION") || string.IsNullOrEmpty(generalName))
		{
			PopUpController.Instance.showAlertWithMessageKey("GENERAL_NAME_INPUT_ALERT");
			return false;
		}

		return true;
	}

	/// <summary>
	/// Moves the first type to the end; from the unrotated order the selected lord at index 3
	/// changes from Operative to Defender.
	/// </summary>
	public void RotateRight()
	{
		_lordsOnPositions.Add(_lordsOnPositions[0]);
		_lordsOnPositions.RemoveAt(0);

		UpdateLordPositions();
        if (_onRotatedRight!=null)
        {
            _onRotatedRight();
        }

		if (OnRotateLordPressed!=null)
		{
			OnRotateLordPressed();
		}
	}

	/// <summary>
	/// Moves the last type to the front; from the unrotated order the selected lord changes from
	/// Operative to Navigator.
	/// </summary>
	public void RotateLeft()
	{
		_lordsOnPositions.Insert(0, _lordsOnPositions[_lordsOnPositions.Count - 1]);
		_lordsOnPositions.RemoveAt(_lordsOnPositions.Count - 1);

		UpdateLordPositions();
        if (_onRotatedLeft!=null)
        {
            _onRotatedLeft();
        }

		if (OnRotateLordPressed!=null)
		{
			OnRotateLordPressed();
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
	}

	public override void OnDisable()
	{
		base.OnDisable();
	}

	/// <summary>
	/// Acts only when the enabled state changes: disabling restores full alpha, and enabling plays
	/// the tween forward.
	/// </summary>
	private void SetTweenEnabled(bool enabled)
	{
        if (_lordNameInputTween == null)
        {
            return;
        }

		if (_lordNameInputTween != null && _lordNameInputTween.enabled != enabled)
		{
			_lordNameInputTween.enabled = enabled;
			if (!_lordNameInputTween.enabled)
			{
				_lordNameInputTween.alpha = 1;			
			}else
			{
				_lordNameInputTween.Play(true);
			}
		}
	}
}
