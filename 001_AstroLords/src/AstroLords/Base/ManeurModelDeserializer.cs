/*
 * Builds a ManeurModel from server data. A payload with a top-level steps key is read as one
 * phase. Otherwise the named phases are read in a fixed order, each seeded with the speed and
 * bearing the previous one ends at.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using UnityEngine;
using Astrolords.Datatypes;
using CommandData = Astrolords.Datatypes.CommandData;

namespace AstroLords.Base {
	public static class ManeurModelDeserializer {
		public static ManeurModel Create(CommandData data){
			int speed = data.GetInt("initialSpeed");
			int bearing = data.GetInt("initialBearing");
			bool accelerated = data.GetBool("accelerated");
			// Stays null when destination is absent, which makes EnergyConsumption use the buffed
			// per-change price.
			OortLocationModel targetLocation = null;
			if (data.ContainsKey("destination"))
				targetLocation = OortLocationModelDeserializer.Create(data.GetCommandData("destination"));
			
			List<ManeurPhaseModel> phases = new List<ManeurPhaseModel> ();
			ManeurPhaseModel currPhase;
			// The whole maneuver object, not a sub-object, is handed to the phase deserializer
			// here.
			if (data.ContainsKey("steps")) {
				currPhase = ManeurPhaseModelDeserializer.Create (data, speed, bearing);
				phases.Add (currPhase);
			} else {
				CommandData phasesData = data.GetCommandData("phases");
				// The order stopping, turning, speedUp, moving, finishing fixes the list order
				// GetPhase scans. Absent phases are skipped and the next present one inherits the
				// last end values: with no turning, speedUp starts from stopping's end speed and
				// bearing.
				if (phasesData.ContainsKey("stopping")) {
					currPhase = ManeurPhaseModelDeserializer.Create (phasesData.GetCommandData ("stopping"), speed, bearing);
					speed = currPhase.EndSpeed;
					bearing = currPhase.EndBearing;
					phases.Add (currPhase);
				}
				if (phasesData.ContainsKey("turning")) {
					currPhase = ManeurPhaseModelDeserializer.Create (phasesData.GetCommandData ("turning"), speed, bearing);
					speed = currPhase.EndSpeed;
					bearing = currPhase.EndBearing;
					phases.Add (currPhase);
				}
				if (phasesData.ContainsKey("speedUp")) {
					currPhase = ManeurPhaseModelDeserializer.Create (phasesData.GetCommandData ("speedUp"), speed, bearing);
					speed = currPhase.EndSpeed;
					bearing = currPhase.EndBearing;
					phases.Add (currPhase);
				}
				if (phasesData.ContainsKey("moving")) {
					currPhase = ManeurPhaseModelDeserializer.Create (phasesData.GetCommandData ("moving"), speed, bearing);
					speed = currPhase.EndSpeed;
					bearing = currPhase.EndBearing;
					phases.Add (currPhase);
				}
				if (phasesData.ContainsKey("finishing")) {
					currPhase = ManeurPhaseModelDeserializer.Create (phasesData.GetCommandData ("finishing"), speed, bearing);
					speed = currPhase.EndSpeed;
					bearing = currPhase.EndBearing;
					phases.Add (currPhase);
				}
			}
			return new ManeurModel(accelerated, targetLocation, phases);
		}
	}
}
