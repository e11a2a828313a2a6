using UnityEngine;

/// <summary>
/// Behaviour to show and hide fragments.
/// </summary>
public class MissionGeneralFragObserver : BaseDataTypeObserverBehaviour<int>
{
    [SerializeField]
    private GameObject[] _fragsSprites;

    protected override void DataHasChanged(string key, int data)
    {
        base.DataHasChanged(key, data);

        for (int i = 0; i < (_fragsSprites.Length); i++)
        {
            _fragsSprites[i].SetActive(i <= data - 1); // toggle active
        }
    }
}
