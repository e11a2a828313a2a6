/*
 * Shows the last few battle events as lines in an NGUI table. Text arrives three ways: through the
 * ShowBattleMessage overloads, through the kill and weapon helpers, which pick a random localized
 * template, and through ChatController.OnNewMessage while the component is enabled, which adds
 * battle chat coloured by the author's team. Every path ends in ShowBattleMessage(string). That
 * method queues the text under a cap and calls UpdateView, which sizes the pooled label views to
 * the queue and writes each text into its view.
 */
using UnityEngine;
using Battle;
using System.Collections.Generic;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;

public class BattleMessages : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so the last instance to wake replaces any earlier one.
	/// </summary>
	public static BattleMessages Instance;

	[SerializeField]
	private UITable _messagesTable = null;
	[SerializeField]
	private EventInBattleUI _messageUIPrefab = null;
	/// <summary>
	/// Pooled label views. Index i shows _messagesToShow[i], so UpdateView resizes this pool to the
	/// queue length before writing texts.
	/// </summary>
	private List<EventInBattleUI> _shownMessageViews = new List<EventInBattleUI>();
	/// <summary>
	/// Queued texts, oldest first. It never grows past MaxBattleMessagesCount, because
	/// ShowBattleMessage drops index 0 on overflow.
	/// </summary>
	private List<string> _messagesToShow = new List<string>();
	[SerializeField]
	private int MaxBattleMessagesCount = 3;

	void Awake()
	{
		Instance = this;
		// Hides the template, so only its copies appear in the table.
		_messageUIPrefab.gameObject.SetActive(false);
		AppUtils.AdjustViewsCount(_shownMessageViews, _messagesTable.gameObject, _messageUIPrefab, MaxBattleMessagesCount, true);
	}

	void OnEnable()
	{
		ChatController.OnNewMessage += ShowChatMessage;
		// Starting from an empty queue means messages from before the last disable are not shown
		// again.
		_messagesToShow.Clear();
		UpdateView();
	}

	void OnDisable()
	{
		ChatController.OnNewMessage -= ShowChatMessage;
	}

	void UpdateView()
	{
		AppUtils.AdjustViewsCount(_shownMessageViews, _messagesTable.gameObject, _messageUIPrefab, _messagesToShow.Count, true);
		for(int i = 0; i < _messagesToShow.Count; i++)
		{
			_shownMessageViews[i].Show(_messagesToShow[i]);
		}
		_messagesTable.RepositionAfterSmallDelay();
	}

	private void ShowChatMessage(ChatMessage message)
	{
		// Only messages whose channel is the battle-wide or battle-team type go on. A null channel
		// returns early before TypeChanel is read.
		if(message.SubscriberToMessage == null || message.SubscriberToMessage.TypeChanel != ChatChanel.ChanelType.AllUsersInBattle 
			&& message.SubscriberToMessage.TypeChanel != ChatChanel.ChanelType.BattleTeam)
		{
			return;
		}
		string body = message.Autor.Name + ": " + message.TextMessage;
		Color color = ReturnColorTeam(message.Autor.Name);
		ShowBattleMessage(body, color);
	}

	/// <summary>
	/// The author's own ship gets green and another matched ship gets its team colour. A name with
	/// no matching ship, or no running battle, gets white. The ship name is PlayerName, or
	/// UserNameOfShip when PlayerName is empty, and the author name is upper-cased before the
	/// match.
	/// </summary>
	private Color ReturnColorTeam(string name)
	{
		name = name.ToUpper();
		if (BattleInstance.Instance != null && 
		    BattleInstance.Instance.shipManager != null)
		{
			foreach (ShipBase ship in BattleInstance.Instance.shipManager.ShipsDeadAndAlive)
			{
				string shipName = null;
				if (!string.IsNullOrEmpty(ship.PlayerName))
				{
					shipName = ship.PlayerName;
				}
				else
				{
					shipName = ship.UserNameOfShip;
				}
				if (shipName == name)
				{
					if (ship == BattleInstance.Instance.shipManager.CurrentShip)
					{
						return Color.green;
					}

					return AppGlobalConstants.GetTeamColor(ship.UserTeam);
				}
			}
		}

		return Color.white;
	}
	
	public void ShowBattleMessage(string body)
	{
		// Both gates drop the text before it is queued, so chat and system messages alike vanish
		// at quality index 0 or when the setting is off.
		if (QualityResourcesController.GetCurrResourceQualityInd() == 0)
		{
			return;
		}

		if (!GraphicsSettingBehaviour.BattleMessagesOn)
		{
			return;
		}

		// With the default cap of 3, queue [A,B,C] plus D becomes [A,B,C,D], then index 0 is
		// removed, leaving [B,C,D].
		_messagesToShow.Add(body);
		if (_messagesToShow.Count > MaxBattleMessagesCount)
			_messagesToShow.RemoveAt(0);
		UpdateView();
	}

	public void ShowBattleMessage(string body, Color color)
	{
		// Wraps the text in an NGUI colour tag closed by [-]. Any tags already in body stay inside
		// it.
		body = string.Format ("[{0}]{1}[-]", AppUtils.ColorToHex(color), body);
		ShowBattleMessage (body);
	}

	public void ShowKillMessage (string killer, string victim)
	{
		string message = AstroLordsLocalization.getValue (GetMessageKeyWithRandomInd ("BATTLE_SYSTEM_MESSAGES_KILL_HAPPENED"));
		message = string.Format (message, killer, victim);
		ShowBattleMessage (message);
	}

	public void ShowWeaponUsageMessageIfNeeded (string shooter, EntityType shell)
	{
		// A per-shell switch kept in localization: the key ends with the shell's name, and the
		// message shows only when the value reads TRUE in any letter case. The template gets {0}
		// shooter and {1} the countable shell title.
		string key = "BATTLE_SYSTEM_MESSAGES_VISUALIZED_SHELL_TYPES_" + Entity.EntityTypeToName(shell);
		string visualize = AstroLordsLocalization.getValue (key).ToUpper();
		if (visualize != "TRUE")
			return;
		string message = AstroLordsLocalization.getValue (GetMessageKeyWithRandomInd ("BATTLE_SYSTEM_MESSAGES_WEAPON_USED"));
		string shellTitle = AstroLordsLocalization.GetCountableTitle(shell);
		message = string.Format (message, shooter, shellTitle);
		ShowBattleMessage (message);
	}

	public void ShowWeaponUsageWithVictimMessageIfNeeded(string shooter, EntityType shell, string victim)
	{
		string keyFull = "BATTLE_SYSTEM_MESSAGES_VISUALIZED_SHELL_TYPES_WITH_VICTIM_" + Entity.EntityTypeToName(shell);
		string visualize = AstroLordsLocalization.getValue (keyFull).ToUpper();
		if (visualize != "TRUE")
			return;
		string message = AstroLordsLocalization.getValue (GetMessageKeyWithRandomInd ("BATTLE_SYSTEM_MESSAGES_WEAPON_USED_WITH_TARGET"));
		// Same switch with its own key set; the template also receives the victim as {2}.
		message = string.Format (message, shooter, AstroLordsLocalization.GetCountableTitle(shell), victim);
		ShowBattleMessage (message);
	}

	private string GetMessageKeyWithRandomInd (string keyWithoutInd)
	{
		// The _COUNT entry tells how many numbered variants exist. With 3, Random.Range over ints
		// yields 0, 1 or 2, giving a key such as KEY_2. An unparsable count returns a fixed text,
		// which callers then look up as if it were a key.
		string count = AstroLordsLocalization.getValue (keyWithoutInd + "_COUNT");
		int countInd = 0;
		if (!int.TryParse(count, out countInd))
			return "No localization for battle events";
		int ind = Random.Range (0, countInd);
		return keyWithoutInd + "_" + ind;
	}
}
