/*
 * Editor helper that runs in edit mode. When _slotsReposition is ticked, it lays twelve slots on a
 * circle of radius r, turns each so its up axis points away from the centre, renames them Slot1 to
 * Slot12 and clears the flag.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class WeaponsCircleHelper : MonoBehaviour
{
    [SerializeField]
    List<GameObject> _slots;
    [SerializeField]
    bool _slotsReposition;
    [SerializeField]
    float r = 220;

    void Update()
    {

        if (_slotsReposition)
        {
            for (int i = 0; i < 12; i++)
            {
                _slots[i].transform.localPosition = GetSlotPositionPosition(i);
                _slots[i].transform.rotation = Quaternion.LookRotation(_slots[i].transform.forward, _slots[i].transform.position - transform.position);
                _slots[i].name = "Slot" + (i + 1);
            }
            _slotsReposition = false;
        }

    }

    public Vector3 GetSlotPositionPosition(int index)
    {
        float _startPoint = Mathf.Deg2Rad * 15;        // точка отсчета (в радианах)
        // Slots are 30° apart, starting 15° from the local y axis and going towards x. For r 220,
        // index 0 sits at (220·sin15°, 220·cos15°) ≈ (57, 213).
        return new Vector3(
            r * Mathf.Sin(Mathf.Deg2Rad * 30 * index + _startPoint),
            r * Mathf.Cos(Mathf.Deg2Rad * 30 * index + _startPoint)
            );
    }
}
