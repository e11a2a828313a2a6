/*
 * Models a base manoeuvre as an ordered list of timed phases, plus an optional target location and
 * an energy cost. Phase lookups walk the list by end time, so the current phase, and the start and
 * end values taken from it, follow AppGlobalVariables.ServerTick. The energy cost goes through a
 * BuffableInt bound to the current player and the shown base; UpdateParams recreates it each time
 * and Destroy releases it.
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
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.Base {
	public class ManeurModel : Observable, IReadonlyManeurModel {
		private bool _accelerated;
		private IReadonlyOortLocationModel _targetLocation; 
		
		/// <summary>
		/// Kept in the order given; GetPhase scans it assuming EndTime ascends along the list.
		/// </summary>
		private List<ManeurPhaseModel> _phases;

		private BuffableInt BuffableEnergyConsumption;

		public ManeurModel (bool accelerated, OortLocationModel targetLocation, List<ManeurPhaseModel> phases)
		{
			if (phases.Count == 0) {
				Debug.Log ("hi");
			}
			UpdateParams (accelerated, targetLocation, phases);
		}
		
		/// <summary>
		/// Builds a single phase with start bearing and start speed of -1.
		/// </summary>
		public ManeurModel(int endBearing, int endSpeed, IReadonlyOortLocationModel targetLocation)
			: this(-1, -1, endBearing, endSpeed, targetLocation){}

		public ManeurModel (int startBearing, int startSpeed, int endBearing, int endSpeed, IReadonlyOortLocationModel targetLocation)
		{
			List<ManeurPhaseModel> phases = new List<ManeurPhaseModel> ();
			// long.MaxValue as the end time keeps this one phase current at every tick.
			phases.Add (new ManeurPhaseModel (startBearing, startSpeed, endBearing, endSpeed, long.MaxValue, null));
			UpdateParams (false, targetLocation, phases);
		}
		
		/// <summary>
		/// Takes the phases list by reference, not as a copy, so Clone and UpdateFrom share the
		/// source model's list.
		/// </summary>
		public void UpdateParams (bool accelerated, IReadonlyOortLocationModel targetLocation, List<ManeurPhaseModel> phases){
			_accelerated = accelerated;
			_targetLocation = targetLocation;
			_phases = phases;
			if (BuffableEnergyConsumption != null)
				BuffableEnergyConsumption.Destroy();
			BuffableEnergyConsumption = new BuffableInt(0, "MANEUVER/ENERGY_CONSUMPTION", PlayerModel.CurrPlayer.Id, new PredicatesCollection().AddBaseId(BaseModel.ShownBaseModel.BaseId));
			NotifyObservers ();
		}
		
		public ManeurModel Clone(){
			return new ManeurModel(Accelerated, TargetLocation as OortLocationModel, this._phases);
		}
		
		public void Destroy (){
			BuffableEnergyConsumption.Destroy();
		}
		
		public void UpdateFrom (ManeurModel maneur){
			OortLocationModel oortLoc = maneur.TargetLocation == null ? null : (maneur.TargetLocation as OortLocationModel).Clone();
			UpdateParams(maneur.Accelerated, oortLoc, maneur._phases);
		}

		private ManeurPhaseModel CurrPhase {
			get {
				return GetPhase (AppGlobalVariables.ServerTick);
			}
		}
		
		/// <summary>
		/// Returns the first phase whose EndTime is not before time, or the last phase once time is
		/// past all of them. With phases ending at 100 and 200, time 100 gives the first, 150 the
		/// second and 900 the second again.
		/// </summary>
		private ManeurPhaseModel GetPhase(long time){
			int i = 0;
			while (i < _phases.Count - 1 && _phases[i].EndTime < time)
				i++;
			return _phases [i];
		}
		
		public int StartBearing {
			get {return CurrPhase.StartBearing;}
		}
		
		public int StartSpeed {
			get {return CurrPhase.StartSpeed;}
		}

		public bool Accelerated {
			get {
				return _accelerated;
			}
		}

		public IReadonlyOortLocationModel TargetLocation {
			get {
				return _targetLocation;
			}
		}

		public int EndBearing {
			get {
				return CurrPhase.EndBearing;
			}
		}
		
		public int EndSpeed {
			get {
				return CurrPhase.EndSpeed;
			}
		}
		
		public long EndPhaseTime {
			get {
				return CurrPhase.EndTime;
			}
		}

		/// <summary>
		/// Unlike EndPhaseTime, this is the end of the whole manoeuvre. MovementController finishes
		/// the manoeuvre once ServerTick passes it.
		/// </summary>
		public long EndTime {
			get {
				return _phases [_phases.Count - 1].EndTime;
			}
		}
		
		public override string ToString(){
			return String.Format("[Maneur: Accelerated={0}, TargetLocation={1}, EndBearing={2}, EndSpeed={3}, EndTime={4}]", 
			                     Accelerated, TargetLocation == null ? "no location" : TargetLocation.ToString(), EndBearing, EndSpeed, EndPhaseTime);
		}
		
		public int EnergyConsumption {
			get {
				// With no target, the computed price is fed to the buff as its initial value and
				// the buffed value is returned. With a target, the sum of both unit prices is
				// returned without buffs.
				if (TargetLocation == null){
					int speedChangingPrice, bearingChangingPrice;
					int speedChange = (int)Mathf.Clamp01(Mathf.Abs(StartSpeed - EndSpeed));
					int bearingChange = (int)Mathf.Clamp01(Mathf.Abs(StartBearing - EndBearing));
					speedChangingPrice = Mathf.RoundToInt(speedChange * OortCloudConfig.Instance.maneuverSpeedChangingPricePerUnitInEnergy);
					bearingChangingPrice = Mathf.RoundToInt(bearingChange * OortCloudConfig.Instance.maneuverDegreeChangingPricePerUnitInEnergy);
					BuffableEnergyConsumption.UpdateInitialValue(speedChangingPrice+bearingChangingPrice, false);
					return BuffableEnergyConsumption.Value;
				} else {
					return OortCloudConfig.Instance.maneuverSpeedChangingPricePerUnitInEnergy + OortCloudConfig.Instance.maneuverDegreeChangingPricePerUnitInEnergy;
				}
			}
		}
		
		/// <summary>
		/// Picks the phase for the given time rather than the current tick, so callers can predict
		/// values at any moment.
		/// </summary>
		public void GetBearingSpeed(long time, out int speed, out int bearing){
			ManeurPhaseModel phase = GetPhase(time);
			phase.GetBearingSpeed(time, out speed, out bearing);
		}
		
		public int BearingShift{
			get {
				// DeltaAngle gives the shortest signed turn from EndBearing to StartBearing, so
				// end 350 and start 10 give 20, not -340.
				return Mathf.RoundToInt(Mathf.DeltaAngle(EndBearing, StartBearing));
			}
		}
		
		public int SpeedShift{
			get {
				// Positive when the phase ends slower than it starts, so 8 to 5 gives 3.
				return StartSpeed - EndSpeed;
			}
		}
		
		/// <summary>
		/// A server quote for a manoeuvre to a point, filled by
		/// MovementController.SendGetManeurToPointPrice. Duration is the time left counted from
		/// server time.
		/// </summary>
		public class ManeurToSpecificPointPrice {
			public readonly long Duration;
			public readonly int Energy;
			public readonly int Minerals;

			public ManeurToSpecificPointPrice (long duration, int energy, int minerals)
			{
				Duration = duration;
				Energy = energy;
				Minerals = minerals;
			}
		}
		
	}
}
