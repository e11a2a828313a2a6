/*
 * Refreshes the mine's animations when the shown base's resources cross the storage limit.
 * InitView subscribes a private observer to the shown base's resource changes and keeps that base,
 * so OnDestroy detaches from the same base later. Each change re-checks the over-limit state.
 */
using System;
using UnityEngine;

using AstroLords;
using AstroLords.Base;
using AstroLords.Player;
using AstroLords.Observers;

using Assets.Scripts.Clean.Configuration;


/// <summary>
/// Manages mine building UI.
/// </summary>
/// <history>
/// created 12.05.2014
/// </history>
public class MineBuildingView : Assets.Scripts.Base.Building
{
	private class MineralsObserver : IObserver
	{
		public event Action OnMineralsChanged;
		void IObserver.UpdateData(IObservable data)
		{
			if (OnMineralsChanged != null)
				OnMineralsChanged();
		}
	}

	private MineralsObserver _mineralsObserver;
	private bool _mineralsLimitShown;

	private IReadonlyBaseModel _observedBase;

	public override void InitView(long buildingId, long baseId, long playerId)
	{
		base.InitView(buildingId, baseId, playerId);
		
		UpdataMineralsAnimation();

		_observedBase = BaseView2.ShownBase;
		_mineralsObserver = new MineralsObserver();
		_observedBase.AddResourceObserver(_mineralsObserver);
		_mineralsObserver.OnMineralsChanged += OnMineralsChanged;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if(_mineralsObserver != null)
		{
			if (_observedBase != null)
				_observedBase.RemoveResourceObserver(_mineralsObserver);
			_mineralsObserver.OnMineralsChanged -= OnMineralsChanged;
			_mineralsObserver = null;
		}
	}

	public void OnMineralsChanged()
	{
		UpdataMineralsAnimation();
	}

	private void UpdataMineralsAnimation()
	{
		bool minralsOverLimit = BaseView2.ShownBase.IsOverlimit(EntityCategory.Resource);
		// AdjustAnimations runs only when the over-limit state flips; since the flag starts false,
		// the first check adjusts only if the base is already over limit.
		if(minralsOverLimit == _mineralsLimitShown)
			return;

		_mineralsLimitShown = minralsOverLimit;
		AdjustAnimations();
	}
}
