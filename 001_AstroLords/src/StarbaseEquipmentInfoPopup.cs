/*
 * Popup describing one piece of starbase equipment. The static Show opens the popup prefab through
 * PopUpController and calls Init with the model. Init fills in the description, icon and title.
 * For a cannon, Init also lists the player's buffs that touch its damage factor, maximum damage
 * and minimum damage, using three rows built from a hidden template. Each row is visible only when
 * at least one buff matches it. For any other equipment, the rows are hidden.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Buffs;
using AstroLords.Buildings.View;
using AstroLords.Domain;
using AstroLords.Domain.Account;
using AstroLords.Domain.Config;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

public class StarbaseEquipmentInfoPopup : MonoBehaviour
{
    [SerializeField]
    private UILabel _descriptionLabel;
    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private UILabel _buffValueLabel;
    [SerializeField]
    private UISprite _icon;
	[SerializeField]
	private UITable _buffsTable;
    [SerializeField]
    private BuffsView _buffableDetailsPrefab;

	/// <summary>
	/// Rows are created on the first cannon Init and then reused by later Inits on the same popup
	/// instance.
	/// </summary>
	private BuffsView _damageFactorBuffable;
	private BuffsView _damageMaxBuffable;
	private BuffsView _damageMinBuffable;

    private IReadonlyStarbaseEquipmentModel _data;
	/// <summary>
	/// This is null when the equipment is not a cannon. GetPredicate reads its sector, so
	/// GetPredicate must only run for cannons.
	/// </summary>
	private IReadonlyStarbaseCannonModel _cannondData;
	private IReadonlyStarbaseRadarModel _radarData;
	
    private void OnEnable()
    {
		// The template stays hidden; visible copies are added under the table.
		_buffableDetailsPrefab.gameObject.SetActive(false);
    }

    public static void Show(IReadonlyStarbaseEquipmentModel data)
    {
        GameObject popup = PopUpController.Instance.showPopUp("Starbase/StarbaseEquipmentInfoPopUp");
        popup.GetComponent<StarbaseEquipmentInfoPopup>().Init(data);
    }

    private void Init(IReadonlyStarbaseEquipmentModel data)
    {
        _data = data;
		_cannondData = data as IReadonlyStarbaseCannonModel;
		_radarData = data as IReadonlyStarbaseRadarModel;
        _descriptionLabel.text = _data.GetLocalizeDescription;
        // The icon's sprite name is itself read from localization, using the sprite-name key with
        // "_PICTURE" appended.
        _icon.spriteName = AstroLordsLocalization.getValue(_data.GetLocalizeSpriteName + "_PICTURE");
        _icon.MakePixelPerfect();
        _titleLabel.text = _data.GetLocalizeName;

		if (data is IReadonlyStarbaseCannonModel)
		{
			if (_damageFactorBuffable == null)
			{
				_damageFactorBuffable = NGUITools.AddChild(_buffsTable.gameObject, _buffableDetailsPrefab.gameObject, true).GetComponent<BuffsView>();
			}

			if (_damageMaxBuffable == null)
			{
				_damageMaxBuffable = NGUITools.AddChild(_buffsTable.gameObject, _buffableDetailsPrefab.gameObject, true).GetComponent<BuffsView>();
			}

			if (_damageMinBuffable == null)
			{
				_damageMinBuffable = NGUITools.AddChild(_buffsTable.gameObject, _buffableDetailsPrefab.gameObject, true).GetComponent<BuffsView>();
			}

			// Each predicate describes this cannon, and the three differ only in their final
			// segment.
			string damageFactorPredicate = GetPredicate("DAMAGE_FACTOR");
			string damageMaxPredicate = GetPredicate("DAMAGE_MAX");
			string damageMinPredicate = GetPredicate("DAMAGE_MIN");

			List<BuffConfigAndDescriptorPair> damageFactorPairs = new List<BuffConfigAndDescriptorPair>();
			List<BuffConfigAndDescriptorPair> damageMaxPairs = new List<BuffConfigAndDescriptorPair>();
			List<BuffConfigAndDescriptorPair> damageMinPairs = new List<BuffConfigAndDescriptorPair>();

			// A single empty value dictionary is shared by the three probe buffs. Those probes are
			// used only to test intersection.
			Dictionary<BuffConfig.MacrosPredicate, long> predicatesValues = new Dictionary<BuffConfig.MacrosPredicate, long>();
			Buff damageFactorBuff = new Buff(new BuffConfig(damageFactorPredicate), predicatesValues);
			Buff damageMaxBuff = new Buff(new BuffConfig(damageMaxPredicate), predicatesValues);
			Buff damageMinBuff = new Buff(new BuffConfig(damageMinPredicate), predicatesValues);

			// One player buff can join several lists when it intersects more than one probe.
			foreach (Buff buff in BaseView2.ShownPlayer.Buffs.GetBuffs())
			{
				if (buff.IntersectionExists(damageFactorBuff))
				{
					damageFactorPairs.Add(new BuffConfigAndDescriptorPair(buff.Config, buff.Descriptor));
				}

				if (buff.IntersectionExists(damageMaxBuff))
				{
					damageMaxPairs.Add(new BuffConfigAndDescriptorPair(buff.Config, buff.Descriptor));
				}

				if (buff.IntersectionExists(damageMinBuff))
				{
					damageMinPairs.Add(new BuffConfigAndDescriptorPair(buff.Config, buff.Descriptor));
				}
			}

			// The title's sector comes from the config lookup by equipment index, while the
			// predicates use the cannon's own sector field.
			int sectorIndex = StarbaseConfig.Instance.GetSectorByIndex(data.index);

			// Show still runs on an empty list; the row is merely hidden.
			_damageFactorBuffable.gameObject.SetActive(damageFactorPairs.Count > 0);
			// The damage factor title fills BASE_ID from a placeholder and fixes the sector. The
			// max and min titles below fill LORD_ID from a placeholder and match any sector.
			_damageFactorBuffable.Show(damageFactorPairs, BuffConfig.GetLocalizedTitle("/BASE_ID/${BASE_ID}/LORD_ID/*/LORD_TYPE/STARBASE/SHIP_TYPE/*/WEAPON_SECTOR_INDEX/" + sectorIndex + "/WEAPON_CATEGORY/*/WEAPON_TYPE/*/DAMAGE_FACTOR/"));
			_damageMaxBuffable.gameObject.SetActive(damageMaxPairs.Count > 0);
			_damageMaxBuffable.Show(damageMaxPairs, BuffConfig.GetLocalizedTitle("/BASE_ID/*/LORD_ID/${LORD_ID}/LORD_TYPE/STARBASE/SHIP_TYPE/*/WEAPON_SECTOR_INDEX/*/WEAPON_CATEGORY/*/WEAPON_TYPE/*/DAMAGE_MAX/"));
			_damageMinBuffable.gameObject.SetActive(damageMinPairs.Count > 0);
			_damageMinBuffable.Show(damageMinPairs, BuffConfig.GetLocalizedTitle("/BASE_ID/*/LORD_ID/${LORD_ID}/LORD_TYPE/STARBASE/SHIP_TYPE/*/WEAPON_SECTOR_INDEX/*/WEAPON_CATEGORY/*/WEAPON_TYPE/*/DAMAGE_MIN/"));
			// This makes the UITable lay out its rows again now that their visibility may have
			// changed.
			_buffsTable.repositionNow = true;
		}
		else
		{
			// The rows exist only if a cannon was shown earlier, so each one is checked for null
			// before it is hidden.
			if (_damageFactorBuffable != null)
			{
				_damageFactorBuffable.gameObject.SetActive(false);
			}

			if (_damageMaxBuffable != null)
			{
				_damageMaxBuffable.gameObject.SetActive(false);
			}

			if (_damageMinBuffable != null)
			{
				_damageMinBuffable.gameObject.SetActive(false);
			}
		}
	}

	private string GetPredicate(string buffableName)
	{
		return string.Format("/BASE_ID/{0}" +
			"/LORD_ID/{1}" +
			"/LORD_TYPE/{2}" +
			"/SHIP_TYPE/{3}" +
			"/WEAPON_SECTOR_INDEX/{4}" +
			"/WEAPON_CATEGORY/{5}" +
			"/WEAPON_TYPE/{6}" +
			"/{7}/",
		BaseView2.ShownBaseId,
		BaseView2.ShownBase.Starbase.Id,
		Entity.EntityTypeToName(BaseView2.ShownBase.Starbase.BuildingType),
		BaseView2.ShownBase.Starbase.ShipType,
		_cannondData.sector,
		WeaponCategory.NONE,
		"*",
		buffableName);
	}

	/// <summary>
	/// Uses the same predicate as the damage factor row, so this also needs cannon data.
	/// </summary>
	private void ShowDamageBuffDetails()
	{
		string damageBuffPredicte = GetPredicate("DAMAGE_FACTOR");
		BuffableInfoPopupView.Show(damageBuffPredicte);
	}
}
