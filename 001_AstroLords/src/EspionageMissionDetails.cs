/*
 * Shows the spy count for an espionage or spy-evacuation mission beside a rendered spies model.
 * Show tells the two kinds apart by casting and hides the panel for any other mission. For
 * espionage it adds losses and the access level gained, but only once a result exists. Disabling
 * the object hides the rendered model through Hide.
 */
using AstroLords.Domain.Missions;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

public class EspionageMissionDetails : MonoBehaviour
{
    [SerializeField]
    UILabel _sent;
    [SerializeField]
    GameObject _resultsParent;
    [SerializeField]
    UILabel _lost;
    [SerializeField]
    UILabel _obtainedAcceessLevel;
    [SerializeField]
    RenderedObjectTexture _visualization;

    EspionageMissionInfo _espionage;
    EvacuationSpiesMissionInfo _spiesEvacuation;

    public void Show(MissionInfo missionInfo)
    {
        _espionage = missionInfo as EspionageMissionInfo;
        _spiesEvacuation = missionInfo as EvacuationSpiesMissionInfo;
        gameObject.SetActive(_espionage != null || _spiesEvacuation != null);
        if(_espionage == null && _spiesEvacuation == null)
        {
            return;
        }
        var model = DLC.Load("OORTassets/ExplorersSpies/SpiesInMission", "OORTassets") as GameObject;
        _visualization.Show(model.transform, 0.0006870466f);
        // If both casts succeed, the espionage branch wins.
        if(_espionage != null)
        {
            _sent.text = _espionage.spies.ToString();
            _resultsParent.SetActive(_espionage.result != null);
            if(_espionage.result == null)
            {
                return;
            }
            // Lost spies are those sent minus those remaining; e.g. 10 sent with 7 remaining shows
            // 3.
            _lost.text = (_espionage.spies - _espionage.result.remainingSpies).ToString();
            _obtainedAcceessLevel.text = _espionage.result.obtainedAccessLevel.ToString();
        }
        else
        {
            _sent.text = _spiesEvacuation.spies.ToString();
            // Evacuation missions never show the result block.
            _resultsParent.SetActive(false);
        }
        
        
    }

    void OnDisable()
    {
        Hide();
    }

    public void Hide()
    {
        _visualization.Hide();
    }
}
