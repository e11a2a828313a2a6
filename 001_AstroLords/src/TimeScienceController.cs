/*
 * Holds science constants and the timer that keeps the studied science's progress current.
 * TimeScienceController's static methods derive the full learning duration from skill points and
 * the total points rate, and catch up spent points from the start time; its instance update,
 * driven by ScienceController.LateUpdate, raises the studied science binding about once per
 * second.
 */
using System;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Science;
using AstroLords.Services;
using UnityEngine;


public static class ScienceConstants
{
    public static class AuctionScience
    {
        public const TreeScienceType category = TreeScienceType.PROTECTION;
        public const string scienceName = "auction";
        public const int scienceLevel = 1;
        public const string localizedError = "AUCTION_NOT_ENABLED";
    }
	public const string kAccelerateScienceBuffName = "RESEARCH_POINTS_GENERATION";
	/// <summary>
	/// Millisecond form of the 3600-second period; the full duration computed below is in
	/// milliseconds.
	/// </summary>
	public const float kResearchPointsGenerationPeriod = 3600 * 1000;
    public const float kResearchPointsGenerationPeriodInSeconds = 3600;
	
	public static readonly Vector2 scienceItemSize = new Vector2(120, -130);
	public static readonly Vector2 scienceItemOffset = new Vector2(-395, 127);
	
	public const string sciencePictureFormat = "sciences_{0}_picture";
	public const string scienceTitleFormat = "sciences_{0}_title";

	public const float kDefaultScienceResearchTime = 5000f;
}

public class TimeScienceController : BaseInternalController<AstroLords.Science.ScienceController>
{
	const float kTimeInterval = 1.0f;
	const float kUpdateTimeInterval = 30.0f;
	private float _time;
	/// <summary>
	/// Starting at minus the interval makes the 30-second check pass on the first eligible tick.
	/// </summary>
	private float _lastUpdateTime = -kUpdateTimeInterval;

	public TimeScienceController()
		: base()
	{
		// Starting at the interval lets the first update call run at once.
		_time = kTimeInterval;
	}

	public override void Dealloc()
	{
		base.Dealloc();
	}

	public void update(bool isNeedUpdateClient = true)
	{
		_time += Time.deltaTime;
		
		if (_time < kTimeInterval)
		{
			return;
		}
		
		// The accumulated time is reset to zero rather than reduced by the interval, so any
		// overshoot is dropped.
		UpdateLearnedScienceStartTimeAndSpendPoints(isNeedUpdateClient, _time);
		_time = 0;
	}

	public static void updateStudiedScienceFullDelay(ScienceStorageInfo storage)
	{
		if (null == storage || null == storage.studiedScience)
		{
			return;
		}
		
		UpdateScienceFullDelay(storage.studiedScience);
	}

    public static void UpdateScienceFullDelay(ScienceInfo science)
    {
		// For example 200 skill points with allSciencesPointValue 100 give 200 * 3600000 / 100 =
		// 7200000 ms.
		science.TicksToLearnScienceAtCurrSpeed = Convert.ToInt64(science.currentLevelConfig.skillPoints *
                                                                 ScienceConstants.kResearchPointsGenerationPeriod /
                                                                 ScienceService.instance.allSciencesPointValue);
    }

	public static void updateStudiedScienceStartTime(ScienceStorageInfo storage)
	{
		if (null == storage || null == storage.studiedScience)
		{
			return;
		}
		
		ScienceInfo science = storage.studiedScience;
		// A start time of 0 is treated as unset and leaves spent points alone.
		if (science.startTime == 0)
		{
			return;
		}
		
		double diffInSeconds = (AppUtils.serverTick - science.startTime) * 0.001f;
		// Elapsed share of the full duration times skill points: 1800 s of a 7200 s duration with
		// 200 points gives 50. Max keeps spent points from going down.
		double spentResearchPoints = diffInSeconds / DateUtils.totalSecondsFromMilliseconds(science.TicksToLearnScienceAtCurrSpeed) * science.currentLevelConfig.skillPoints;
		science.spentResearchPoints = MathHlp.Max(science.spentResearchPoints, spentResearchPoints);
	}

	public void updateNow(bool isNeedUpdateClient)
	{
		_time = kTimeInterval;
		update(isNeedUpdateClient);
	}

    public void UpdateLearnedScienceStartTimeAndSpendPoints(bool isNeedUpdateClient, float deltaTime)
    {
	    if (null == controller.model.scienceStore || null == controller.model.scienceStore.studiedScience)
	    {
	        return;
	    }

	    ScienceInfo science = controller.model.scienceStore.studiedScience;
        // The binding is raised on each tick that gets here; the block below only records the time
        // when client updating is requested, the science is progressing, local time is past its
        // end and 30 seconds have passed since the last record.
        controller.model.scienceStore.studiedScienceProperty.dataChanged();

        if (isNeedUpdateClient &&
                science.state == ScienceState.PROGRESSING &&
                AppUtils.localTime.Ticks > science.endTime.Ticks &&
                Time.time - _lastUpdateTime > kUpdateTimeInterval)
        {
            _lastUpdateTime = Time.time;
        }
	}
}
