/*
 * When the pointer leaves, the tween target's tweener is re-enabled and played backward to undo
 * the hover effect.
 */
using UnityEngine;

public class ArenaButtonsDisabler : MonoBehaviour {
	private void OnHover (bool isOver) {
		if (!isOver) {
			GetComponent<UIButtonTween>().tweenTarget.GetComponent<UITweener>().enabled = true;
			GetComponent<UIButtonTween>().tweenTarget.GetComponent<UITweener>().Play(false);
		}
	}
}
