/*
 * Level-up popup for a commander. Show opens the "Battle/LevelUpPopup" popup with the LordInfo as
 * its data. DataHasChanged then fills the portrait, ship image, level, experience and name, hooks
 * the OK button and plays the level-up sound. Clicking OK unhooks that handler and closes the
 * popup.
 */
using AstroLords.Domain;
using UnityEngine;

/// <summary>
/// Класс отвечает за диалоговое окно Повышение уровня генерала
/// </summary>
public class GeneralLevelUpPopup : BaseDataTypeObserverBehaviour<LordInfo>
{
    [SerializeField]
    private UIEventListener _buttonOk;

    // картинка иконки генерала
    [SerializeField]
    private UISprite _generalIcon;
    // иконка корабля
    [SerializeField]
    private UISprite _shipIcon;

    // Метка уровня
    [SerializeField]
    private UILabel _levelNum;

	// Метка опыта
	[SerializeField]
	private UILabel _expNum;

    // Метка имени
    [SerializeField]
    private UILabel _nameNum;

    /// <summary>
    /// Показать диалоговое окно.
    /// </summary>
    /// <param name="cap">Генерал, для которого показывается данных popup.</param>
    public static void Show(LordInfo cap)
    {
        PopUpController.Instance.showPopUpWithData("Battle/LevelUpPopup", new object[] { cap });
    }

    protected override void DataHasChanged(string key, LordInfo data)
    {
        if (data == null)
        {
            return;
        }

        // Scale is reset to one on every data change, so the popup appears at full size whatever
        // scale it had before.
        this.gameObject.transform.localScale = Vector3.one;
        // Paired with the removal in ButtonOkClick; the two must change together or handlers pile
        // up across showings.
        this._buttonOk.onClick += this.ButtonOkClick;
        this.SetGeneralIcon(data.type);
        AtlasManager.SetNeedImageForShip(data.ship.shipType, _shipIcon);
        this._levelNum.text = data.level.ToString();
		// The experience label may be left unassigned; the level and name labels have no such
		// check.
		if (this._expNum != null)
		{
			this._expNum.text = data.exp.ToString();
		}
        this._nameNum.text = data.name;

        SoundController.Instance.GeneralLevelUpSound();
    }

    private void SetGeneralIcon(EntityType typeLord)
    {
        if (_generalIcon == null)
        {
            return;
        }

        // Lord types not listed here leave the sprite as it was, e.g. from a previous showing.
        switch (typeLord)
        {
            case EntityType.Cyborg:
                _generalIcon.spriteName = "General_LVLUP2";
                break;
            case EntityType.Defender:
                _generalIcon.spriteName = "General_LVLUP4";
                break;
            case EntityType.Navigator:
                _generalIcon.spriteName = "General_LVLUP1";
                break;
            case EntityType.Operative:
                _generalIcon.spriteName = "General_LVLUP3";
                break;
            case EntityType.Spier:
                _generalIcon.spriteName = "General_LVLUP5";
                break;
            case EntityType.Warrior:
                _generalIcon.spriteName = "General_LVLUP6";
                break;
            case EntityType.Scientist:
                _generalIcon.spriteName = "General_LVLUP7";
                break;
        }
    }

    private void ButtonOkClick(GameObject go)
    {
        this._buttonOk.onClick -= this.ButtonOkClick;
        AppFacade.PopUpController.closePopup();
    }
}
