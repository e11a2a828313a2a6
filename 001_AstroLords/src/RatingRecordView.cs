/*
 * Fills one row of the rating table from a record: index, avatar, the value for the shown rating
 * tab, clan name, coordinates, highlight state, and a background alpha that alternates with the
 * index.
 */
using UnityEngine;
using AstroLords.Domain;
using Astrolords.Datatypes;
using AstroLords.Domain.Base;
using AstroLords.Tutorial;

public class RatingRecordView  : MonoBehaviour 
	{
	[SerializeField]
	UILabel _index;

	[SerializeField]
	AvatarView _avatarView;

	[SerializeField]
	UILabel _tabRow;

	[SerializeField]
	UILabel _clanName;

	[SerializeField]
	UILabel _coordinates;

	[SerializeField]
	GameObject _highlightSprite;

	[SerializeField]
	TweenAlpha _sBackground;

	[SerializeField]
	float _evenRowBackgroundAlpha = (100f/255f);
	
	[SerializeField]
	float _oddRowBackgroundAlpha = (200f/255f);
	
	public void Show(int ind, AstroLords.UI.Rating.RatingRecord record, RatingField shownRatingTab, bool highlighted)
		{
		_index.text = ind.ToString();
		_avatarView.SetUser(record.PlayerName);

		// A tutorial control on the avatar, when present, also gets the player name.
		TutorialControl tc = _avatarView.GetComponent<TutorialControl>();
		if (tc != null)
			{
			tc.Name = record.PlayerName;
			}

		// Only these five tabs set a value; any other RatingField leaves the label's previous
		// text.
		switch (shownRatingTab)
			{
			case RatingField.DESTROYED_ALIEN_BASES:
				_tabRow.text = record.DestroyedAlienBasesNum.ToString();
				break;
			case RatingField.SUMM_LORDS_LEVELS:
				_tabRow.text = record.SummLordsLevels.ToString();
				break;
			case RatingField.OVERALL:
				// The cast drops the fraction, so an overall rating of 12.9 shows as 12.
				_tabRow.text = ((int)record.RatingOverall).ToString();
				break;
			case RatingField.ENEMY_BASE_SUCCESSFUL_ATTACKS:
				_tabRow.text = record.EnemyBaseSuccessfulAttacksNum.ToString();
				break;
			case RatingField.ARENA_WINS:
				_tabRow.text = record.ArenaWinsNum.ToString();
				break;
			}

		if (string.IsNullOrEmpty(record.ClanName))
			{
			_clanName.text = AstroLordsLocalization.getValue("PROFILE_NO_CLAN");
			}
		else
			{
			_clanName.text = record.ClanName;
			}

		_coordinates.text = BaseLocationInfo.GetLocationString(record.Longitude, record.Lattitude);

		_highlightSprite.SetActive(highlighted);

		// Even indices get the lighter alpha and odd ones the stronger, giving striped rows.
		_sBackground.alpha = ind % 2 == 0 ? _evenRowBackgroundAlpha : _oddRowBackgroundAlpha; 
		}
	}
