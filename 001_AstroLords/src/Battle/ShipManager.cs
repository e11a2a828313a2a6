/*
 * Tracks a battle's ships in two collections: a dictionary by id that also keeps destroyed ships,
 * and a list of the ships not destroyed that others read through ShipsAlive. The constructor
 * deserializes each ship in the command data through DeserializeAndAddShip. It then links drones
 * to their mother ships. UpdateShipsAlive is the only place that moves ships in or out of the
 * alive list and notifies observers, so it must run whenever a ship's destroyed state changes.
 * Instance points at the last constructed manager until Destroy clears it.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using Assets.Scripts.AstroLords.Library;
using Astrolords.Datatypes;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;

namespace Battle
{
	public class ShipManager : Observable
	{
		#region private fields
		/// <summary>
		/// Keyed by ship id and never pruned of destroyed ships, so they stay findable for respawn;
		/// adding a ship whose id is already present replaces the earlier entry.
		/// </summary>
		private readonly Dictionary<long, ShipBase> _shipsDeadAndAlive;
		private readonly List<ShipBase> _shipsAlive;

		/// <summary>
		/// Static so ControlledShipId works without an instance; -1 means no controlled ship, and
		/// each new manager overwrites it.
		/// </summary>
		private static int _currentShipId;
		#endregion

		#region public properties
		public readonly ReadonlyList<ShipBase> ShipsAlive;

		private static ShipManager _instance;
		public static ShipManager Instance { get { return _instance; } }

		#endregion

		#region constructors and init
		public ShipManager(BattleInstance battle, CommandData data)
		{
			_instance = this;
			_shipsDeadAndAlive = new Dictionary<long, ShipBase>();
			_shipsAlive = new List<ShipBase>();
			ShipsAlive = new ReadonlyList<ShipBase>(_shipsAlive);
			// set current ship id
			if (data.ContainsKey("yourId"))
			{
				_currentShipId = data.GetInt("yourId");
			}
			else
			{
				_currentShipId = -1;
			}
			// deserialize and init all the game ships
			var shipsData = data.GetArray("ships");
			foreach (CommandData shipData in shipsData)
			{
				DeserializeAndAddShip(shipData);
			}
			// Runs after every ship is added so a drone finds its mother whatever order the ships
			// arrive in.
			InitDroneIds();
		}

		/// <summary>
		/// Indexes the alive list directly, so ind must be below the number of alive ships.
		/// </summary>
		public ShipBase GetShipAliveByInd(int ind)
		{
			return _shipsAlive[ind];
		}
		#endregion

		#region public methods

		/// <summary>
		/// Reconciles the alive list with each ship's IsDestroyed flag and notifies observers once,
		/// only if a ship was added or removed.
		/// </summary>
		public void UpdateShipsAlive()
		{
			bool isChanged = false;
			foreach (ShipBase ship in _shipsDeadAndAlive.Values)
			{
				if (!ship.IsDestroyed && !_shipsAlive.Contains(ship))
				{
					_shipsAlive.Add(ship);
					isChanged = true;
				}

				if (ship.IsDestroyed && _shipsAlive.Contains(ship))
				{
					_shipsAlive.Remove(ship);
					isChanged = true;
				}
			}

			if (isChanged)
			{
				NotifyObservers();
			}
		}

		public IEnumerable<ShipBase> ShipsDeadAndAlive
		{
			get
			{
				return _shipsDeadAndAlive.Values;
			}
		}
		/// <summary>
		/// Unlike GetShip, this returns the controlled ship even when it is destroyed; null when
		/// the id is -1 or unknown.
		/// </summary>
		public ShipBase CurrentShip
		{
			get
			{
				if (_currentShipId != -1 && _shipsDeadAndAlive.ContainsKey(_currentShipId))
				{
					return _shipsDeadAndAlive[_currentShipId];
				}
				else
				{
					return null;
				}
			}
		}

		public static int ControlledShipId { get { return _currentShipId; } }
		public AppGlobalConstants.UserTeam PlayerTeam
		{
			get
			{
				if (CurrentShip == null)
					return AppGlobalConstants.UserTeam.Error;
				return CurrentShip.UserTeam;
			}
		}

		/// <summary>
		/// Each alive ship with an InitiatorShipId is registered on its mother; a missing or
		/// destroyed mother makes GetShip return null without a warning, and the ship is skipped.
		/// </summary>
		private void InitDroneIds()
		{
			foreach (var ship in ShipsAlive)
			{
				if (ship.InitiatorShipId != -1)
				{
					var mother = GetShip(ship.InitiatorShipId, false);
					if (mother != null)
					{
						mother.AddDrone(ship.Id, ship.Type);
					}
				}
			}
		}

		public ShipBase DeserializeAndAddShip(CommandData shipData)
		{
			// type is the server's ship type; botType starts equal to it, may be replaced by the
			// preset's visual type, and then picks the prefab.
			ShipType type = (ShipType)shipData.GetInt("shipType");
			ShipType botType = type;
			string botPreset = shipData.GetString("preset", string.Empty);
			BotPresetVisualization botVisualization = BattleVisualizationConfig.Instance.GetBotPresetVisualization(botPreset);
			if (botVisualization != null && botVisualization.ShipType != ShipType.NONE)
			{
				botType = botVisualization.ShipType;
			}
			ShipBase ship;
			if (ShipBase.IsStarbase(botType))
			{
				int starbaseLevel;
				if (botVisualization != null)
				{
					starbaseLevel = botVisualization.StarbaseLevel;
				}
				else
				{
					starbaseLevel = shipData.GetInt("level");
				}
				string username = shipData.GetString("username").ToUpper();
				bool isAlien = botType == ShipType.ALIEN_STARBASE;
				StarbaseBase sourceShipPrefab = BattleResourceContainer.Instance.GetStarbasePrefab(starbaseLevel, isAlien);
				StarbaseBase starbase = Pool.Instance.Pop(sourceShipPrefab) as StarbaseBase;
				starbase.InitStarbase(shipData, starbaseLevel, isAlien);
				ship = starbase;
			}
			else
			{
				ShipBase sourceShipPrefab = BattleResourceContainer.Instance.GetShipPrefab(botType);
				ship = Pool.Instance.Pop(sourceShipPrefab) as ShipBase;
				ship.Init(shipData);
			}
			// sometimes we use client defined ship types like SNIPER_ROCKET which are not in the server's shiptypes.xml file
			// hack: to prevent exceptions in further actions with ship (e.g. in ship.AddSpeedBoostEffect)
			// we should set the ship's type to valid server ship type
			ship.SetShipTypeOnServer(type);
			// Registered before UpdateShipsAlive so the new ship joins the alive list unless
			// already destroyed.
			_shipsDeadAndAlive[ship.Id] = ship;
			UpdateShipsAlive();

			// Drones, judged by the visual type, get no GUI row.
			if (!ShipBase.IsDrone(botType) && BattleGUI.Instance != null)
			{
				BattleGUI.Instance.AddUserRow(ship);
			}
			return ship;
		}

		/// <summary>
		/// Returns null for an unknown id, logging it unless showWarning is false, and silently for
		/// a destroyed ship.
		/// </summary>
		public ShipBase GetShip(long shipId, bool showWarning = true)
		{
			if (!_shipsDeadAndAlive.ContainsKey(shipId))
			{
				if (showWarning)
				{
					UnityEngine.Debug.LogError("cannot find ship with id: " + shipId);
				}
				return null;
			}
			var ship = _shipsDeadAndAlive[shipId];
			if (ship.IsDestroyed)
			{
				return null;
			}
			return ship;
		}

		/// <summary>
		/// Returns the ship whether or not it is destroyed.
		/// </summary>
		public ShipBase GetDestroyedShipForRespawn(int shipId, bool showWarning = true)
		{
			if (!_shipsDeadAndAlive.ContainsKey(shipId))
			{
				if (showWarning)
				{
					UnityEngine.Debug.LogError("cannot find ship with id: " + shipId);
				}
				return null;
			}
			return _shipsDeadAndAlive[shipId];
		}

		/// <summary>
		/// Removes each still-alive ship without respawn or explosion, then empties the dictionary
		/// and resets the static id and Instance.
		/// </summary>
		public void Destroy()
		{
			foreach (var ship in _shipsDeadAndAlive.Values)
			{
				if (ship != null && ship.gameObject != null)
				{
					if (!ship.IsDestroyed)
					{
						ship.RemoveShip(false, false);
					}
				}
			}
			_shipsDeadAndAlive.Clear();
			_currentShipId = -1;
			_instance = null;
		}

		#endregion
	}
}
