/*
 * Steps through a sequence of battle tips with previous, next and final buttons; each tip has its
 * own animation clip, localized title and optional parent object. On enable the index starts at -1
 * and is advanced to 0, so every opening begins at the first tip. UpdateView then rebuilds the
 * whole view from the index.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class BattleTipsView : MonoBehaviour
{
    [SerializeField]
    private Animation _animation;

    [SerializeField]
    private UILabel _tipDescriptionLabel;

    [SerializeField]
    private UILabel _tipTitleLabel;

    [SerializeField]
    private List<AnimationClip> _tipsClips;

    private int _currentTip;

    [SerializeField]
    private GameObject _nextTipButton;

    [SerializeField]
    private GameObject _prevTipButton;

    [SerializeField]
    private GameObject _finalTipButton;

    [SerializeField]
    private List<GameObject> _disabledOnChangeAnimation;

    [SerializeField]
    private List<GameObject> _tipParents;

    private void OnEnable()
    {
        _currentTip = -1;
        OnNextTipClick();
    }

    private void OnNextTipClick()
    {
        _currentTip++;
        UpdateView();
    }

    private void OnPrevTipClick()
    {
        _currentTip--;
        UpdateView();
    }

    private void UpdateView()
    {
        _animation.clip = _tipsClips[_currentTip];
        _animation.Play();
        // Titles use 1-based numbers and have a separate key set for the mobile UI, so tip index 0
        // reads BATTLE_TIP_TITLE_1.
        _tipTitleLabel.text = AppGlobalVariables.MobileUI
                                  ? AstroLordsLocalization.getFormat(
                                      "BATTLE_TIP_MOBIL_TITLE_{0}",
                                      (_currentTip + 1).ToString())
                                  : AstroLordsLocalization.getFormat("BATTLE_TIP_TITLE_{0}", (_currentTip + 1).ToString());


        _prevTipButton.SetActive(_currentTip > 0);
        _nextTipButton.SetActive(false);
        _finalTipButton.SetActive(false);

        if (_tipParents != null)
        {
            for (int i = 0; i < _tipParents.Count; i++)
            {
                _tipParents[i].SetActive(i == _currentTip);
            }
        }

        // On the last clip, the final button replaces the next button; with 4 clips, index 3 shows
        // the final button, which closes the popup when clicked.
        _nextTipButton.SetActive(_currentTip != _tipsClips.Count - 1);
        _finalTipButton.SetActive(_currentTip == _tipsClips.Count - 1);

        // These objects are hidden on every tip change.
        if (_disabledOnChangeAnimation != null)
        {
            foreach (var obj in _disabledOnChangeAnimation)
            {
                obj.SetActive(false);
            }
        }
    }

    private void OnFinalTipClick()
    {
        PopUpController.Instance.closePopup();
    }
}
