/*
 * Holds a base's movement. It is either a manoeuvre that yields speed and bearing from its phases
 * at ServerTick, or a drift with a fixed bearing and speed. Finishing copies the manoeuvre's end
 * values into the fixed pair before dropping it, and every change notifies observers.
 */
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using System;

namespace AstroLords.Base {
	class MovementModel : Observable, IReadonlyMovementModel, IObservable {
		private ManeurModel _currManeur;
		/// <summary>
		/// Read only while no manoeuvre is set; when one is set, CurrBearing and CurrSpeed ask it
		/// instead.
		/// </summary>
		private int _currBearing, _currSpeed;// current maneur and current position at last moment when the position was fixed

		public MovementModel(ManeurModel currManeur, int currBearing, int currSpeed){
			_currBearing = currBearing;
			_currSpeed = currSpeed;
			_currManeur = currManeur;
		}
		
		/// <summary>
		/// Updates the existing ManeurModel in place, so its observers keep the same object; only
		/// the first manoeuvre is cloned in.
		/// </summary>
		public void UpdateManuer(ManeurModel maneur){
			if (_currManeur != null)//because _currManeur remains previous
				_currManeur.UpdateFrom(maneur);
			else
				_currManeur = maneur.Clone();
			
			NotifyObservers();
		}
		
		public void Destroy (){
			if (_currManeur != null)
				_currManeur.Destroy();
		}
		
		public void UpdateFrom (MovementModel movement){
			// Reads the other model's properties, so while it has a manoeuvre these are its values
			// at the current ServerTick, not its stored fixed pair.
			_currBearing = movement.CurrBearing;
			_currSpeed = movement.CurrSpeed;
			
			if (_currManeur == null){
				if (movement.CurrManeur != null)
					UpdateManuer((movement.CurrManeur as ManeurModel).Clone());
			}
			else{
				if (movement.CurrManeur != null)
					_currManeur.UpdateFrom(movement.CurrManeur as ManeurModel);
				else
					RemoveManeur();
			}
			NotifyObservers();
		}

		public void FinishManeur(){
			if (_currManeur == null)//already deleted
				return;
			// EndBearing and EndSpeed come from the phase current at ServerTick.
			_currBearing = _currManeur.EndBearing;
			_currSpeed = _currManeur.EndSpeed;
			_currManeur = null;
			NotifyObservers();
		}
		
		/// <summary>
		/// Unlike FinishManeur, this leaves the fixed bearing and speed unchanged.
		/// </summary>
		public void RemoveManeur(){
			_currManeur = null;
			NotifyObservers();
		}
		
		public IReadonlyManeurModel CurrManeur {
			get {
				return _currManeur;
			}
		}
		
		public int CurrBearing {
			get {
				if (_currManeur == null)
					return _currBearing;
				int speed, bearing;
				_currManeur.GetBearingSpeed(AppGlobalVariables.ServerTick, out speed, out bearing);
				return bearing;
			}
		}
		
		public int CurrSpeed {
			get {
				if (_currManeur == null)
					return _currSpeed;
				int speed, bearing;
				_currManeur.GetBearingSpeed(AppGlobalVariables.ServerTick, out speed, out bearing);
				return speed;
			}
		}
		
		public int EnergyConsumption {
			get {
				return _currManeur == null ? 0 : _currManeur.EnergyConsumption;
			}
		}
		
		public override string ToString(){
			return String.Format("[CurrBearing={0}, CurrSpeed={1}, CurrManeur={2}]", CurrBearing, CurrSpeed, CurrManeur == null ? "drift" : CurrManeur.ToString());
		}
		
		public MovementModel Clone(){
			return new MovementModel(_currManeur == null ? null : _currManeur.Clone(), _currBearing, _currSpeed);
		}
	}
}
