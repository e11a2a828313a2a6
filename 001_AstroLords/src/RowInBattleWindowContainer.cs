/*
 * Team header in the battle results table that creates player rows and shows the team's summed
 * statistics. InitItem sets the localized team title, adds a row from _itemPrefab next to this
 * header, and lets that row add its values to the public total fields. SetLables copies those
 * totals into the labels. It runs in Awake and must be called again after rows are added for the
 * totals to show.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using UnityEngine;

public class RowInBattleWindowContainer : MonoBehaviour
{
	[SerializeField]
	private UILabel _teamTitle;

	[SerializeField]
	private UILabel _totalKilled;

	[SerializeField]
	private UILabel _totalDied;

	[SerializeField]
	private UILabel _totalShootCount;

	[SerializeField]
	private UILabel _minibotsLost;

	[SerializeField]
	private UILabel _minibotsDestroyed;

	[SerializeField]
	private UILabel _tropheCollected;

	[SerializeField]
	private UILabel _microchipsCollected;

	[SerializeField]
	private UILabel _creditsCollected;

	[SerializeField]
	private UILabel _crystalCollected;

	[SerializeField]
	private UILabel _experienceCollected;

	[SerializeField]
	private UILabel _anotherPrizeCollected;

	[SerializeField]
	private GameObject _itemPrefab;

	/// <summary>
	/// Public totals are added to by each RowInBattleResultWindow.InitItem.
	/// </summary>
	public int TotalKilled;

	public int TotalDied;

	public int MicrochipsCollected;

	public int MinibotsLost;

	public int MinibotsDestroyed;

	public int TropheCollected;

	public int CreditsCollected;

	public int CrystalCollected;

	public int ExperienceCollected;

	public int AnotherPrizeCollected;

	public int TotalShootCount;

	private void Awake()
	{
		this.SetLables();
	}

	public GameObject InitItem(CommandData data, EntityType anotherPrizeType)
	{
		// The extra prize total is hidden when the type is Unknown, matching the rows.
		this._anotherPrizeCollected.transform.parent.gameObject.SetActive(anotherPrizeType != EntityType.Unknown);
		// The team name fills the key, e.g. "blue" gives ARENA_BATTLE_RESULT_blue_TEAM.
		this._teamTitle.text = AstroLordsLocalization.getFormat("ARENA_BATTLE_RESULT_{0}_TEAM", new object[]
		{
			data.GetString("teamName")
		});
		// The row is added under this header's parent, so it sits beside the header rather than
		// inside it.
		GameObject gameObject = NGUITools.AddChild(base.transform.parent.gameObject, this._itemPrefab, false);
		gameObject.GetComponent<RowInBattleResultWindow>().InitItem(data, this, anotherPrizeType);
		return gameObject;
	}

	public void SetLables()
	{
		// Only _totalKilled is checked; a header without it skips the whole label update.
		if (this._totalKilled == null)
		{
			return;
		}
		this._totalKilled.text = this.TotalKilled.ToString();
		this._totalDied.text = this.TotalDied.ToString();
		this._microchipsCollected.text = this.MicrochipsCollected.ToString();
		this._minibotsLost.text = this.MinibotsLost.ToString();
		this._minibotsDestroyed.text = this.MinibotsDestroyed.ToString();
		this._tropheCollected.text = this.TropheCollected.ToString();
		this._creditsCollected.text = this.CreditsCollected.ToString();
		this._crystalCollected.text = this.CrystalCollected.ToString();
		this._experienceCollected.text = this.ExperienceCollected.ToString();
		this._anotherPrizeCollected.text = this.AnotherPrizeCollected.ToString();
		this._totalShootCount.text = this.TotalShootCount.ToString();
	}
}
