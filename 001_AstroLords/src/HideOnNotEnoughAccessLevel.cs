/*
 * Shows or hides its GameObject according to the base currently on screen. It hides the object
 * when the base's access level is below the required one, or when the owner is an alien or ally
 * and the matching flag is set.
 */
using UnityEngine;

using AstroLords.Domain.Missions.Result;
using AstroLords.Player;

/// <summary>
/// Component for hiding GameObject on base with not enough access level
/// </summary>
public class HideOnNotEnoughAccessLevel : MonoBehaviour
{
	[SerializeField]
	private ObtainedAccessLevel RequiredAccessLevel;
	[SerializeField]
	private bool HideOnAlienBase;
	[SerializeField]
	private bool HideOnAllyBase;

	private void Awake()
	{
		// Subscribing in Awake and unsubscribing in OnDestroy keeps the handler attached while the
		// object is inactive, so a hidden object can show itself again.
		BaseView2.OnCurrentIndexBaseChanged += OnShownBaseChanged;
	}

	private void OnDestroy()
	{
		BaseView2.OnCurrentIndexBaseChanged -= OnShownBaseChanged;
	}
     
    private void Start()
    {
        // The first check runs a frame after Start rather than immediately.
        MonoBehaviourInstance.ExecuteAtNextFrame(()=>UpdateHiding());
    }

	private void OnShownBaseChanged()
	{
		UpdateHiding();
	}

	private void UpdateHiding()
	{
		// The access levels are compared by enum order, so any level ranked below
		// RequiredAccessLevel hides the object.
		if (BaseView2.ShownBase.AccessLevel < RequiredAccessLevel ||
			(HideOnAlienBase && BaseView2.ShownPlayer.IsAlien) ||
			(HideOnAllyBase && BaseView2.ShownPlayer.IsAlly))
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);
	}
}
