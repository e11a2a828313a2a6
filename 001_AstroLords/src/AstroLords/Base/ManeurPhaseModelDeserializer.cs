/*
 * Turns one phase payload into a ManeurPhaseModel. Steps keyed by time are parsed, sorted by time
 * and then filled forward, so each holds the full speed and bearing in force.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;
using UnityEngine;
using CommandData = Astrolords.Datatypes.CommandData;

namespace AstroLords.Base {
	public static class ManeurPhaseModelDeserializer {
		
		public static ManeurPhaseModel Create(CommandData data, int initialSpeed, int initialBearing){
			int bearing = Mathf.RoundToInt(data.GetFloat("bearing"));
			int speed = Mathf.RoundToInt(data.GetFloat("speed"));
			long endTime = 0;
			if (data.ContainsKey("endTime"))
				endTime = data.GetLong("endTime");
			CommandData stepsData = data.GetCommandData("steps");
			List<ManeurPhaseModel.Step> steps = new List<ManeurPhaseModel.Step>();
			foreach (var currStepTimeStr in stepsData.GetKeys())
            {
				// Keys are times in text form; long.Parse throws on a key that isn't an integer.
				long currStepTime = long.Parse(currStepTimeStr);
				CommandData currStepData = stepsData.GetCommandData(currStepTimeStr);
				// -1 marks a value this step doesn't carry; the second pass replaces it.
				int currStepSpeed = -1;
				int currStepBearing = -1;
				if (currStepData.ContainsKey("speed"))
					currStepSpeed = Mathf.RoundToInt(currStepData.GetFloat("speed"));
				if (currStepData.ContainsKey("bearing"))
					currStepBearing = Mathf.RoundToInt(currStepData.GetFloat("bearing"));
				var step = new ManeurPhaseModel.Step(currStepSpeed, currStepBearing, currStepTime);
				// Insertion sort: a step goes before the first one not earlier than it, so for
				// equal times the step read later comes first.
				int insInd = 0;
				while (insInd < steps.Count && steps[insInd].Time < currStepTime)
					insInd++;
				steps.Insert(insInd, step);
			}
			int currSpeed = initialSpeed;
			int currBearing = initialBearing;
			// Carries values forward from the phase's initial speed and bearing. Initial speed 5,
			// bearing 0, with steps {100: bearing 90} and {200: speed 8}, become (5, 90) and (8,
			// 90).
			for (int i=0;i<steps.Count;i++){
				if (steps[i].Speed != -1)
					currSpeed = steps[i].Speed;
				if (steps[i].Bearing != -1)
					currBearing = steps[i].Bearing;
				steps[i] = new ManeurPhaseModel.Step(currSpeed, currBearing, steps[i].Time);
			}
			return new ManeurPhaseModel(initialBearing, initialSpeed, bearing, speed, endTime, steps);
		}
	}
}
