/*
 * Abstract base for the mission types: it parses the common fields (id, type, timing, flags,
 * source base and ownership) from server command data and derives display text, filter flags and
 * flight position from them. Subclasses override ApplyCommandData, calling this one first, and
 * replace status-dependent properties such as isInProgress, resultStatus and
 * isMovingToDestination. The shared members LocalizedStatus, handleFilter, FlightProgress and
 * CurrLocation then consult those overrides. The constructor calls the virtual ApplyCommandData,
 * so overrides run before the subclass constructor bodies.
 */
using System;
using AstroLords.Base;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.Domain.Missions
{
	[System.Serializable]
	public abstract class MissionInfo : ICommandAdapter {
		public string id;
		public MissionType type;
		
		/// <summary>
		/// Server timestamps; arrivalDate reports a nextUpdateDate of long.MaxValue as 0.
		/// </summary>
		public long nextUpdateDate;
		public long previousUpdateDate;
		public long travellingTime;
		
		public bool accelerated;
		public bool canceled;
		
		public BaseInfo source;
		
		public MissionAccessory accessory;

		public PlayerType playerType;
		
		private string _userName;
		
		/// <summary>
		/// Because ApplyCommandData is virtual and called here, subclass overrides run after their
		/// field initializers but before their own constructor bodies.
		/// </summary>
		public MissionInfo (CommandData data)
		{
			if (data == null)
				return;
			ApplyCommandData (data);
		}

		/// <summary>
		/// MissionWithDestination overrides this and fills it from the payload, while
		/// MissionWithBaseDestination keeps a separate BaseInfo field instead.
		/// </summary>
		public virtual MissionDestinationBaseInfo destination {
			get;
			set;
		}

		public virtual void ApplyCommandData (CommandData data)
		{
			id = data.GetString("id");
			type = EnumUtils.parse<MissionType>(data.GetInt("type"));
			// Absent timing keys default to 0.
			nextUpdateDate = data.ContainsKey("nextUpdateDate") ?data.GetLong("nextUpdateDate"):0;
			previousUpdateDate = data.ContainsKey("previousUpdateDate") ? data.GetLong("previousUpdateDate") : 0;
			travellingTime = data.ContainsKey("travellingTime") ? data.GetLong("travellingTime") : 0;
			
			
			accelerated = data.GetBool("accelerated");
			canceled = data.GetBool("canceled");
			
			source = CommandDataUtils.getTypeOrNull<BaseInfo>(data, "sourceBase");
			
			
			// From here on, data refers to the ownership sub-object; without it, accessory,
			// userName and playerType keep their previous values.
			data = data.GetCommandDataOrNull("ownership");
			
			if (data==null) 
				return;
			
			accessory = EnumUtils.parse<MissionAccessory>(data.GetInt("type"));
			// Own missions keep the already stored name, which the userName getter replaces with
			// the shown player's name while it is empty; other missions take the upper-cased
			// playerName.
			_userName = accessory != MissionAccessory.OWN ? data.GetString("playerName").ToUpper () : _userName;
			playerType = data.ContainsKey("playerType") ? EnumUtils.parse<PlayerType>(data.GetInt("playerType")) : playerType;

			// Alien sources that arrive without a name are labelled with the mission's player
			// name.
			if (source != null && string.IsNullOrEmpty (source.name) && playerType == PlayerType.ALIEN) {
				source.name = userName;
			}
		}
		
		public string userName {
			get {
				// For own missions with no stored name, BaseView2.ShownPlayer's name is returned,
				// so userName and OriginalUsername can differ.
				if (accessory==MissionAccessory.OWN && string.IsNullOrEmpty(_userName)) {
					return BaseView2.ShownPlayer.Name;
				}
				return _userName;
			}
			set {
				// Empty strings and a single space are ignored, so this setter cannot clear a name
				// once it is set.
				if (string.IsNullOrEmpty (value) || value.Equals (" ")) {
					return;
				}
				_userName = value;
			}
		}

		public string OriginalUsername {
			get {
				return _userName;
			}
		}

		/// <summary>
		/// For example, a title "Attack" with status "Canceled" gives "Attack\n(Canceled)"; an
		/// empty status gives the title alone.
		/// </summary>
		public virtual string GetFormatedMissionType {
			get {
				var type = LocalizedTitle;
				var status = LocalizedStatus;
				if (!string.IsNullOrEmpty (status))
					return string.Format ("{0}\n({1})", type, status);
				return type;
			}
		}

		public virtual string LocalizedTitle {
			get {
				return AstroLordsLocalization.getFormat ("MISSION_TYPE_TITLE_{0}", type);
			}
		}

		/// <summary>
		/// The checks run in the order canceled, finished, moving, so a canceled mission reports
		/// CANCELED even while it still counts as moving.
		/// </summary>
		public virtual string LocalizedStatus {
			get {
				if (canceled)
					return AstroLordsLocalization.getValue ("CANCELED");
				if (IsFinished)
					return AstroLordsLocalization.getValue ("MISSION_FINISHED");
				if (isMovingToDestination)
					return AstroLordsLocalization.getValue ("MISSION_STATUS_MOVING_TO_DESTINATION");
				return string.Empty;
			}
		}

		public virtual string LocalizedDestinationName {
			get {
				if (destination != null && destination.destinationBase != null) {
					return destination.destinationBase.name;
				}
				return string.Empty;
			}
		}

		public virtual string LocalizedDestinationCoo {
			get {
				if (destination != null && destination.destinationBase != null) {
					return destination.destinationBase.ShownLocationInfo.getFormatedLocation;
				}
				return string.Empty;
			}
		}
		
		public virtual FilterMissionFlags filterType {
			get {
				return FilterMissionFlags.Unknown;
			}
		}
		
		/// <summary>
		/// With the base isInProgress of false, a canceled mission yields CANCELED and any other
		/// yields IN_PROGRESS.
		/// </summary>
		public virtual MissionResultStatus resultStatus {
			get{
				if (canceled && !isInProgress) {
					return MissionResultStatus.CANCELED;
				}
				return MissionResultStatus.IN_PROGRESS;
			}
		}
		
		/// <summary>
		/// Заказ выполняется.
		/// </summary>
		public virtual bool isInProgress {
			get {
				return false;
			}
		}
		
		public long arrivalDate {
			get{
				// long.MaxValue is reported as 0 instead of being passed on as an arrival
				// timestamp.
				if (nextUpdateDate == long.MaxValue)
					return 0;
				return nextUpdateDate;
			}
		}
		
		public DateTime getArrivalDate{
			get{
				return AppUtils.localDateByTimestamp(arrivalDate);
			}
		}
		
		public string getFomattingArrivalDate {
			get {
				return getArivalDateFormated;
			}
		}
		
		public string getArivalDateFormated {
			get {
				// Gives day/month/two-digit year and 24-hour time in local time, with two spaces
				// between the date and the time.
				return string.Format("{0:dd/MM/yy  HH:mm:ss}",getArrivalDate);
			}
		}
		
		/// <summary>
		/// Keeps the subclass's category flag in result and adds Current while isInProgress holds,
		/// otherwise Finished; for example, a finished support mission gives Helps|Finished.
		/// </summary>
		protected virtual FilterMissionFlags handleFilter(FilterMissionFlags result)
		{
			
			if(isInProgress)
				result|= FilterMissionFlags.Current;
			else{
				
				if(canceled || !isInProgress){
					return result|FilterMissionFlags.Finished;
				}else{
					result |= resultStatus==MissionResultStatus.RESULT_SUCCESS || resultStatus == MissionResultStatus.RESULT_FAULT
						? FilterMissionFlags.CurrentFinished
						: 0;
				}
				
			}			
			
			return result;
		}
		
		public override string ToString ()
		{
			return string.Format ("[{0}: id={1}, filterType={2}, resultStatus={3}, status={4}, isInProgress={5}, nextUpdateDate={6}, canceled={7}, isReturning={8}]",
			                      base.ToString (), id, filterType, resultStatus, customStatus, isInProgress, AppUtils.dateByTimestamp (nextUpdateDate), canceled, isReturning);
		}
		
		/// <summary>
		/// Subclasses return their own status enum here; PirateMissionInfo casts this value to
		/// SpionMissionStatus.
		/// </summary>
		protected virtual object customStatus {
			get{
				return resultStatus;
			}
		}

		public virtual void OnMissionCreated () {

		}

		public virtual void OnMissionFinished () {

		}

		/// <summary>
		/// Unless overridden, a mission is finished when resultStatus is anything other than
		/// IN_PROGRESS.
		/// </summary>
		public virtual bool IsFinished {
			get {
				return resultStatus != MissionResultStatus.IN_PROGRESS;
			}
		}
		
		public virtual bool isReturning {
			get {
				return false;
			}
		}
		
		public virtual bool isMovingToDestination {
			get {
				return true;
			}
		}

		public abstract bool UpdatesGenerals { get; }

		public abstract bool UpdatesDiplomacy { get; }

		/// <summary>
		/// This is the fraction of the current leg covered, taken from the server tick relative to
		/// the previous and next update dates. For example, previous 100, next 200 and tick 150
		/// give 0.5. The value is not clamped, so a tick past nextUpdateDate gives more than 1.
		/// Equal dates return 0 to avoid dividing by zero, and missions not in progress return 1.
		/// </summary>
		public virtual float FlightProgress {
			get {
				if (!isInProgress)
						return 1;
				if (nextUpdateDate == previousUpdateDate)
						return 0;
				return (float)(AppGlobalVariables.ServerTick - previousUpdateDate) / (nextUpdateDate - previousUpdateDate);
			}
		}

		/// <summary>
		/// When isMovingToDestination is false, the destination becomes the start point and the
		/// source base the end point; source must be non-null in either branch.
		/// </summary>
		public virtual IReadonlyOortLocationModel FlightSource {
			get {
				return isMovingToDestination ? source.Location : DestinationLocation;
			}
		}

		public virtual string FlightSourceUsername {
			get {
				return OriginalUsername;
			}
		}

		public virtual IReadonlyOortLocationModel FlightDestination {
			get {
				return isMovingToDestination ? DestinationLocation : source.Location;
			}
		}

		public virtual string FlightDestinationUsername {
			get {
				return string.Empty;
			}
		}

		/// <summary>
		/// Interpolates between FlightSource and FlightDestination by FlightProgress, so any
		/// progress above 1 passes straight into Lerp.
		/// </summary>
		public IReadonlyOortLocationModel CurrLocation {
			get {
				return OortLocationModel.Lerp (FlightSource, FlightDestination, FlightProgress);
			}
		}

		public abstract IReadonlyOortLocationModel DestinationLocation { get; }

		public virtual bool IsInBattle {
			get {
				return false;
			}
		}

		public virtual List<LordInfo> Lords {
			get {
				return null;
			}
		}
	}
}
