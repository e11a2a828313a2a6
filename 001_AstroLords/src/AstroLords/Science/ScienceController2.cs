/*
 * Advances the studied science's progress by frame time through static calls to Update. Each call
 * recomputes the full duration, adds points-per-second times Time.deltaTime to spent points,
 * derives the remaining time in milliseconds and moves startTime so that startTime plus the full
 * duration lands on the new end time.
 */
using System;
using UnityEngine;
using systemDateTime = System.DateTime;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Configs;
using AstroLords.Services;

namespace AstroLords.Science
{
    public class ScienceController2
    {
        private static AstroLords.Domain.ScienceInfo _prevScience;
        private static double _prevSpeed;

	    public ScienceController2()
        {
        }

        public static void Update()
        {
            UpdateLearnedScienceStartTimeAndSpendPoints();
        }

        private static void UpdateLearnedScienceStartTimeAndSpendPoints()
        {
            // Returns with no change while the science service, its storage or a studied science
            // is missing.
            if (null == BaseService<ScienceService>.instance || BaseService<ScienceService>.instance.Storage == null)
            {
                return;
            }
            
            AstroLords.Domain.ScienceStorageInfo storage = BaseService<ScienceService>.instance.Storage;
            if (storage.studiedScience == null)
            {
                return;
            }

            ScienceInfo science = storage.studiedScience;
		    TimeScienceController.updateStudiedScienceFullDelay(storage);
            double speed =  ScienceService.instance.SciencePointsPerSecond;
            double addPoints = speed * Time.deltaTime;
            science.spentResearchPoints += addPoints;
            double leftPoints = science.currentLevelConfig.skillPoints - science.spentResearchPoints;
            // For example 100 skill points, 40 spent and a speed of 2 give 60 / 2 * 1000 = 30000
            // ms left.
            science.leftTime = leftPoints / speed * 1000.0;
            long endTime = AppUtils.serverTick + (long) science.leftTime;
            science.startTime = endTime - science.TicksToLearnScienceAtCurrSpeed;

            _prevScience = science;
            _prevSpeed = speed;
	    }
    }
}
