/*
 * Holds one manoeuvre phase: its start and end speed and bearing, its end time, and a time-sorted
 * list of steps. Each step records the speed and bearing in force from its own time.
 * GetBearingSpeed answers the speed and bearing at a given moment from those steps.
 */
using System;
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using Astrolords.Datatypes;
using Assets.Scripts.Base;
using Assets.Scripts.Base.Logic;
using UnityEngine;

namespace AstroLords.Base {
	public class ManeurPhaseModel {
		/// <summary>
		/// ManeurPhaseModelDeserializer resolves speed and bearing fully, so a step holds the
		/// values in force and not only what changed.
		/// </summary>
		public struct Step {
			public readonly int Speed;
			public readonly int Bearing;
			public readonly long Time;

			public Step (int speed, int bearing, long time)
			{
				Speed = speed;
				Bearing = bearing;
				Time = time;
			}
		}

		private int _startBearing = 0;
		private int _startSpeed = 0;
		private int _endBearing = 0;
		private int _endSpeed = 0;

		private long _endTime = 0;

		private List<Step> _steps;

		public ManeurPhaseModel (int startBearing, int startSpeed, int endBearing, int endSpeed, long endUpdateTime, List<Step> steps)
		{
			UpdateParams(startBearing, startSpeed, endBearing, endSpeed, endUpdateTime, steps);
		}
		
		public void UpdateParams (int startBearing, int startSpeed, int endBearing, int endSpeed, long endTime, List<Step> steps){
			_startBearing = startBearing;
			_startSpeed = startSpeed;
			_endBearing = endBearing;
			_endSpeed = endSpeed;
			_endTime = endTime;

			// Steps are copied into a fresh list, so later changes to the caller's list don't
			// reach this phase.
			_steps = new List<Step>();
			if (steps != null)
			{
				foreach (var step in steps)
				{
					this._steps.Add(step);
				}
			}
		}
		
		public void UpdateFrom (ManeurPhaseModel maneur){
			this.UpdateParams(maneur.StartBearing, maneur.StartSpeed, maneur.EndBearing, maneur.EndSpeed, maneur.EndTime, maneur._steps);
		}

		public int StartBearing {
			get {
				return _startBearing;
			}
		}
		
		public int StartSpeed {
			get {
				return _startSpeed;
			}
		}

		public int EndBearing {
			get {
				return _endBearing;
			}
		}
		
		public int EndSpeed {
			get {
				return _endSpeed;
			}
		}
		
		public long EndTime {
			get {
				return _endTime;
			}
		}
		
		public override string ToString(){
			return String.Format("[ManeurPhaseModel: EndBearing={0}, EndSpeed={1}, EndTime={2}, steps count = {3}]", 
			                     EndBearing, EndSpeed, EndTime, this._steps.Count);
		}

		/// <summary>
		/// Walks forward while the next step began before time; with no steps, the phase's start
		/// values are returned. With steps at 100, 200 and 300, time 150 or time 50 gives the step
		/// at 100, and time 250 gives the step at 200.
		/// </summary>
		public void GetBearingSpeed(long time, out int speed, out int bearing){
			int currInd = _steps.Count > 0 ? 0 : -1;
			while (currInd + 1 < _steps.Count && _steps[currInd + 1].Time < time)
				currInd++;
			if (currInd == -1){
				speed = this.StartSpeed;
				bearing = this.StartBearing;
			}
			else {
				speed = _steps[currInd].Speed;
				bearing = _steps[currInd].Bearing;
			}
		}
	}
}
