/*
 * Lays out the hex map of an asteroid, ring by ring around the centre hex, and places new or
 * moved buildings on it: SetNewBuildingPositioning / SetBuildingMoving start placing, a click on a
 * hex picks the place, OnPlacingConfirmed sends the build or move request and
 * BuildingPanelOnButtonCancelClicked drops it. A building takes the hex picked.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Player;
using UnityEngine;

public class HexBuilder : MonoBehaviour
{
    private const float HexSize = 1f;

    private readonly List<Hexagon> _hexes = new List<Hexagon>();
    private EntityType _placedType = EntityType.None;
    private long _movedBuildingId = -1;
    private Hexagon _selectedHex;

    /// <summary>
    /// The hex builder of the asteroid shown on the base screen.
    /// </summary>
    public static HexBuilder ShownAsteroidInstance { get; private set; }

    /// <summary>
    /// The hexes of a map with the given number of rings around the centre hex.
    /// </summary>
    public static int GetHexesCountByRadius(int radius)
    {
        return radius < 0 ? 0 : 1 + 3 * radius * (radius + 1);
    }

    public IEnumerable<Hexagon> Hexes
    {
        get { return _hexes; }
    }

    public bool IsPlacing
    {
        get { return _placedType != EntityType.None || _movedBuildingId != -1; }
    }

    private void OnEnable()
    {
        ShownAsteroidInstance = this;
    }

    private void OnDestroy()
    {
        if (ShownAsteroidInstance == this)
        {
            ShownAsteroidInstance = null;
        }
    }

    /// <summary>
    /// Makes the hexes of a map of the given number of rings, replacing those there were.
    /// </summary>
    public void Build(int radius)
    {
        foreach (Hexagon hex in _hexes)
        {
            Destroy(hex.gameObject);
        }
        _hexes.Clear();
        for (int line = 0; line <= radius; line++)
        {
            int count = line == 0 ? 1 : 6 * line;
            for (int position = 0; position < count; position++)
            {
                var go = new GameObject();
                go.transform.parent = transform;
                go.transform.localPosition = GetLocalPosition(line, position);
                Hexagon hex = go.AddComponent<Hexagon>();
                hex.Init(this, line, position);
                _hexes.Add(hex);
            }
        }
    }

    /// <summary>
    /// Where the hex lies: rings of hexes, each side of ring n holding n hexes.
    /// </summary>
    public static Vector3 GetLocalPosition(int line, int linePosition)
    {
        if (line == 0)
        {
            return Vector3.zero;
        }
        int side = linePosition / line;
        int step = linePosition % line;
        float startAngle = 60f * side * Mathf.Deg2Rad;
        float nextAngle = 60f * (side + 1) * Mathf.Deg2Rad;
        Vector3 corner = new Vector3(Mathf.Cos(startAngle), 0f, Mathf.Sin(startAngle)) * line * HexSize;
        Vector3 nextCorner = new Vector3(Mathf.Cos(nextAngle), 0f, Mathf.Sin(nextAngle)) * line * HexSize;
        return Vector3.Lerp(corner, nextCorner, (float)step / line);
    }

    public Hexagon GetHex(int line, int linePosition)
    {
        foreach (Hexagon hex in _hexes)
        {
            if (hex.line == line && hex.linePosition == linePosition)
            {
                return hex;
            }
        }
        return null;
    }

    public Hexagon GetHex(HexCoo coo)
    {
        return GetHex(coo.Line, coo.PositionInLine);
    }

    public bool IsOccupied(Hexagon hex)
    {
        IReadonlyBaseModel shownBase = BaseView2.ShownBase;
        if (shownBase == null)
        {
            return false;
        }
        foreach (IReadonlyBuildingModel building in shownBase.Buildings)
        {
            if (building.Id == _movedBuildingId)
            {
                continue;
            }
            foreach (HexCoo position in building.Positions)
            {
                if (position.Line == hex.line && position.PositionInLine == hex.linePosition)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void StartPlacing(EntityType buildingType)
    {
        _placedType = buildingType;
        _movedBuildingId = -1;
        _selectedHex = null;
        BuildingSelectPlaceView.Show();
    }

    public void StartMoving(long buildingId)
    {
        _placedType = EntityType.None;
        _movedBuildingId = buildingId;
        _selectedHex = null;
        BuildingSelectPlaceView.Show();
    }

    public void OnHexClicked(Hexagon hex)
    {
        if (!IsPlacing || IsOccupied(hex))
        {
            return;
        }
        _selectedHex = hex;
    }

    public void OnPlacingConfirmed()
    {
        if (!IsPlacing)
        {
            return;
        }
        if (_selectedHex == null)
        {
            PopUpController.Instance.showAlertWithMessageKey("BUILDING_SELECT_PLACE");
            return;
        }
        var positions = new[] { new HexCoo(_selectedHex.line, _selectedHex.linePosition) };
        long baseId = BaseView2.ShownBaseId;
        long playerId = BaseView2.ShownPlayer.Id;
        if (_movedBuildingId != -1)
        {
            BuildingModificationConveyorController.SendMoveBuilding(baseId, playerId, _movedBuildingId, positions, null);
        }
        else
        {
            BuildingModificationConveyorController.SendBuildBuilding(baseId, playerId, _placedType, positions);
        }
        StopPlacing();
    }

    public void BuildingPanelOnButtonCancelClicked()
    {
        StopPlacing();
    }

    private void StopPlacing()
    {
        _placedType = EntityType.None;
        _movedBuildingId = -1;
        _selectedHex = null;
        PopUpController.Instance.closePopup();
    }
}
