/*
 * Builds a MovementModel from server data. A null payload gives a zero drift. A maneuver payload
 * yields the manoeuvre, with the fixed bearing and speed left at 0. Otherwise bearing and speed
 * are rounded, with speed defaulting to 0.
 */
using AstroLords.Buffs;
using AstroLords.Domain;
using Astrolords.Datatypes;
using UnityEngine;
using CommandData = Astrolords.Datatypes.CommandData;

namespace AstroLords.Base {
	static class MovementModelDeserializer {
		public static MovementModel Create(CommandData data){
			int speed = 0, bearing = 0;
			ManeurModel maneur = null;
			if (data != null) {
				if (data.ContainsKey ("maneuver")) {
					maneur = ManeurModelDeserializer.Create (data.GetCommandData ("maneuver"));
				} else {
					bearing = Mathf.RoundToInt (GeometryUtils.correctAngle (data.GetFloat ("bearing")));
					speed = Mathf.RoundToInt (data.ContainsKey("speed") ? data.GetFloat ("speed") : 0);
				}
			}
			return new MovementModel(maneur, bearing, speed);
		}
	}
}
