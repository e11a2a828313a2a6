/*
 * Arena icon for one preset battle. SetData picks the sprite, level label, tritium frame and
 * portal tint from a PresetBattleModel and puts the icon at its ring slot. Each frame the icon
 * follows that slot on screen and counts down to the battle's end time. When the time runs out it
 * hides itself and its portal through ArenaButtons.Instance, and clicks go to
 * ArenaButtons.OnSomeBattleClick.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using AstroLords.Domain;
using AstroLords.UI;
using Arena;
using UnityEngine;
using AstroLords.Player;
using AstroLords;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords;

using Battle;

public class BattleIconInArena : BasicIconInArena
{
    private const float FrustrumToObjectHeightRation = 750f;
    
    [SerializeField] private UISprite _icon;
    [SerializeField] private UILabel _levelLabel;
    [SerializeField] private UILabel _expireLabel;
    [SerializeField] private UISprite _tritiumObject;
    private float initHeightAtDist;
    

    public bool isTritiy;
    public bool isBoss;
    public int level;

    private PresetBattleModel _data;
    public string BattleId
    {
        get { return _data.ExistingId; }
    }
    
    private long ServerEndTime
    {
        get { return _data.EndTime; }
    }

    private int _index;

    void Start()
    {
        _tritiumObject.alpha = 0.8f;
        _commonObject.alpha = 0.8f;
    }

    protected override void Update()
    {
        if (Camera.main == null)
        {
            return;
        }

        base.Update();

        UpdateExpiration();
    }

    private long _prevShownTime = 0;
    private void UpdateExpiration()
    {
        if (_data == null)
        {
            return;
        }

        // long.MaxValue marks a battle with no end time.
        if (ServerEndTime == long.MaxValue) 
        {
            _expireLabel.text = "never";
        }
        else
        { 
            long timeLeft = ServerEndTime - AppGlobalVariables.ServerTick;
            // The label is rewritten only when the time left has dropped more than 1000 below the
            // last shown value. For example, if 5000 was shown, 3900 redraws but 4100 does not.
            // SetData resets the mark to long.MaxValue, so the first frame after it redraws for
            // any non-negative time left.
            if (_prevShownTime - timeLeft > 1000 || _prevShownTime == 0)
            {
                _expireLabel.text = timeLeft.ToDayHourMinutesSecondsString(3);
                _prevShownTime = timeLeft;
            }
            // An expired battle hides its icon and portal; a hidden GameObject gets no further
            // Update calls.
            if (timeLeft < 0)
            {
                ArenaButtons.Instance.HideBattlePreset(_data.ExistingId);
                ArenaButtons.Instance.DisablePortal(_index);
            }
        }
    }

    public void SetData(PresetBattleModel data, int index)
    {
        _prevShownTime = long.MaxValue;
        // The position is set even when data is null, so the icon still moves to its slot.
        _worldPos = ArenaButtons.GetBattleIconPosition(index);
        
        if (data == null)
            return;

        _data = data;
        _index = index;
        // Tritium in the bet or the reward marks the battle as tritium. This matches the portal
        // tint and the currency check in OnSomeBattleClick.
        isTritiy = data.Bet.ContainsEntityType(EntityType.Tritium) || data.Reward.ContainsEntityType(EntityType.Tritium);
        isBoss = data.Type == BattleType.BossFight;
        level = data.LevelEnemy;
        _tritiumObject.gameObject.SetActive(isTritiy);
        _commonObject.gameObject.SetActive(!isTritiy);
        _levelLabel.text = level.ToString();

        // Quest icons come from config by preset type, and boss icons from the ship type
        // ConfigBoss gives for the enemy level. Every other battle uses the alien sprite.
        if (data.Type == BattleType.Quest)
        {
            _icon.spriteName = ConfigGeneralVisualization.Instance.GetQuestBattleIco(data.BattlePresetType);
            _icon.transform.localScale = new Vector3(40f, 33f, 1f);
        }
        else
        {
            if (!isBoss)
            {
                _icon.spriteName = "alien";
            }
            else if (ConfigBoss.BossDictionary[level].TypeShip == ShipType.BOSS_FIRST)
            {
                _icon.spriteName = "boss-1";
            }
            else if (ConfigBoss.BossDictionary[level].TypeShip == ShipType.BOSS_SECOND)
            {
                _icon.spriteName = "boss2";
            }
            else if (ConfigBoss.BossDictionary[level].TypeShip == ShipType.BOSS_THIRD)
            {
                _icon.spriteName = "boss";
            }
            _icon.transform.localScale = new Vector3(30f, 40f, 1f);
        }
        ArenaButtons.Instance.EnablePortal(index, isTritiy);
        
        // Optional tutorial hook named after the battle type.
        TutorialControl tc = GetComponent<TutorialControl>();
        if (tc != null)
            tc.Name = data.Type.ToString();
    }

    private void OnClick()
    {
        ArenaButtons.OnSomeBattleClick(_data);
    }

    protected override void OnMouseEnter()
    {
        base.OnMouseEnter();
        _tritiumObject.color = Color.green;

    }

    protected override void OnMouseExit()
    {
        base.OnMouseExit();
        // Restores the tritium frame to its fixed colour after hover.
        _tritiumObject.color = new Color(0,0.7058824f,0);
    }
}
