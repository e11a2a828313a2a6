/*
 * Arena refresh button: a tap requests a battle list update and then blocks further taps for 60
 * seconds, showing a block sprite while blocked.
 */
using System;
using UnityEngine;

public class RefreshButtonOnArena : MonoBehaviour
{
	private bool canTap = true;

	[SerializeField]
	private GameObject _blockSprite;

	private float timer;

	private UIEventListener _listener;

	private void Start()
	{
		this._listener = UIEventListener.Get(base.gameObject);
		// Added to any existing click handlers; OnDestroy removes the same method.
		this._listener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(this._listener.onClick, new UIEventListener.VoidDelegate(this.RefreshButtonClick));
	}

	private void Update()
	{
		if (!this.canTap)
		{
			// Frame time accumulates only while blocked, so unblocking comes just over 60 s after
			// the tap and the timer restarts from zero.
			this.timer += Time.deltaTime;
			if (this.timer > 60f)
			{
				this.timer = 0f;
				this.canTap = true;
				this._blockSprite.SetActive(false);
			}
		}
	}

	private void OnDestroy()
	{
		if (this._listener != null)
		{
			this._listener.onClick = (UIEventListener.VoidDelegate)Delegate.Remove(this._listener.onClick, new UIEventListener.VoidDelegate(this.RefreshButtonClick));
		}
	}

	private void RefreshButtonClick(GameObject go)
	{
		if (!this.canTap)
		{
			return;
		}
		ArenaController.UpdateBattles(null);
		this.canTap = false;
		this._blockSprite.SetActive(true);
	}
}
