/*
 * One selectable captain row. It creates a CaptainView child on first use and reuses it
 * afterwards. It also keeps the selection flag and the microchip consumption, which callers read
 * through its properties.
 */
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;

public class SelectingCaptainForMissionView
    : MonoBehaviour
{
    [SerializeField]
    private CaptainView _captainPrefab;

	[SerializeField]
    private GameObject _selectedParent;
    [SerializeField]
    private GameObject _notSelectedParent;
	[SerializeField]
    private UILabel _microchips;
    
    
    private CaptainView _captain;
    private LordInfo _lord;

	public bool IsSelected { get; private set; }
	public long CaptainId { get; private set; }
    public int Consumption { get; private set; }

    /// <summary>
    /// The captain is looked up by id on the current player, not on the shown player.
    /// </summary>
    public void SetObservedCaptain(long id, bool selected, int microchips)
	{
		CaptainId = id;
		
		// Created once; later calls only rebind the existing view, whose owner stays hidden.
		if (_captain == null)
		{
			_captain = NGUITools.AddChild(gameObject, _captainPrefab.gameObject).GetComponent<CaptainView>();
			_captain.gameObject.SetActive(true);
            _captain.HideOwner();
		}
		_captain.SetObservedCaptain(PlayerModel.CurrPlayer.GetGeneralById(id, false));

        UpdateSelection(selected);
        UpdateMicrochips(microchips);
	}
	
	public void UpdateMicrochips(int microchips)
	{
		_microchips.text = microchips.ToString();
        // Consumption always equals the number last written to the label.
        Consumption = microchips;
    }

	private void UpdateSelection(bool selected)
	{
		IsSelected = selected;
		_selectedParent.SetActive(IsSelected);
		_notSelectedParent.SetActive(!IsSelected);
	}
    public void OnSelectPressed()
    {
		UpdateSelection(true);
    }

    public void OnDisSelectPressed()
    {
        UpdateSelection(false);
    }
}
