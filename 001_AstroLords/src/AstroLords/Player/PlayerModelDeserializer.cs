/*
 * Rebuilds or refreshes a player's PlayerModel from server command data. It finds or creates the
 * player, then reconciles bases, resources, shop state, generals, missions, clan, fraction and
 * buffs. Bases and generals are reconciled the same way: every existing id starts as a candidate
 * for removal, ids that appear in the server data are struck off, and whatever is left is removed.
 * Buff updates run inside a batch opened at the start and closed near the end.
 * CreateOrUpdateAnotherPlayer unwraps a nested payload and delegates to CreateOrUpdatePlayer,
 * while the diplomacy path reconciles bases only.
 */
using Astrolords.Datatypes;
using AstroLords.Buffs;
using AstroLords.Base;
using AstroLords.Domain.Missions.Result;
using AstroLords.Domain;
using AstroLords.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Fractions;
using AstroLords.Shop;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Player
{
	/// <summary>
	/// Class for deserializing player models
	/// </summary>
	internal static class PlayerModelDeserializer
	{
		/// <summary>
		/// Create or update player
		/// </summary>
		/// <param name="playerName">player name</param>
		/// <param name="data">command data</param>
		public static void CreateOrUpdatePlayer(string playerName, CommandData data, long servt, bool isCurrent)
		{
			// A null or empty name throws before any model is looked up or created.
			if (string.IsNullOrEmpty(playerName))
			{
				throw new UnityEngine.UnityException("PlayerName not set");
			}

			PlayerModel player = PlayerModel.GetPlayer(playerName);

			if (player == null)
			{
				player = PlayerModel.AddPlayer(playerName, false, isCurrent);
			}

			// Every buff-affecting change below happens inside this batch, which is closed after
			// the buffs are deserialized; UpdateGenerals opens and closes a batch of its own
			// inside it.
			BuffsController.StartBuffsBatchChange(player.Id);
			// The count is captured before reconciliation so that base growth can be detected at
			// the end.
			int oldBasesCount = player.BasesCount;

			//remove bases if they are already not needed.
			List<long> basesToDeleteIds = new List<long>();
			// Bases whose ids are still in this list after the server data has been walked are
			// destroyed and removed further down.
			foreach (IReadonlyBaseModel baseModel in player.Bases)
			{
				basesToDeleteIds.Add(baseModel.Id);
			}

			if (!player.IsAlien)
			{
				ArrayList basesData = data.GetArray("bases");

				foreach (CommandData baseData in basesData)
				{
					long baseId;
					// The server sends the base id under either "id" or "baseId", and "id" wins
					// when both are present.
					if (baseData.ContainsKey("id"))
					{
						baseId = baseData.GetInt("id");
					}
					else
					{
						baseId = baseData.GetInt("baseId");
					}

					// The id is struck off even when the entry has no "buildings", so such a base
					// is kept as it is rather than deleted.
					basesToDeleteIds.Remove(baseId);

					if (baseData.ContainsKey("buildings"))
					{
						// A temporary BaseModel2 is built, merged into the player and then
						// destroyed, so the player does not keep this instance.
						BaseModel2 baseModel = BaseModelDeserializer.Create(baseData, player.Id, servt);
						player.AddOrUpdateBase(baseModel);
						baseModel.Destroy();
					}
				}

				if (data.ContainsKey("resources"))
				{
					CommandData resourcesData = data.GetCommandData("resources");

					EntityContainer entityContainer = new EntityContainer(resourcesData, true, false);
					entityContainer.SetToPlayer(-1, player.Id, true);
				}
				else
				{
					// With no "resources" section, the player's identifiables are reset instead of
					// updated.
					player.ResetIdentifyables();
				}

				// Shop state is initialised only when the player being rebuilt is the current
				// player.
				if (player.Name == PlayerModel.CurrPlayer.Name)
				{
					ShopController2.Instance.InitFromServerReady(data);
				}
			}
			else
			{
				// An alien player takes the id of the last base it already has, or -1 if it has
				// none. That base's access level and Oort location are carried into the rebuilt
				// base.
				long oldBaseId = -1;
				foreach (IReadonlyBaseModel baseModel in player.Bases)
				{
					oldBaseId = baseModel.Id;
				}

				IReadonlyBaseModel baseModelReadonly = player.GetBaseModel(oldBaseId);

				// With no base yet there is no location to build the alien base at.
				if (baseModelReadonly != null)
				{
					ObtainedAccessLevel accessLevel = baseModelReadonly.AccessLevel;
					IReadonlyOortLocationModel baseOortModel = baseModelReadonly.Location;


					// The alien base is built from the "resources" and "starbase" sections rather than
					// from a "bases" array.
					BaseModel2 baseModel2 = BaseModelDeserializer.CreateFromAlien(data.GetCommandData("resources"),
						data.GetCommandData("starbase"), playerName, accessLevel, player.Id, oldBaseId, servt, baseOortModel);

					basesToDeleteIds.Remove(baseModel2.Id);

					player.AddOrUpdateBase(baseModel2);
					baseModel2.Destroy();
				}
			}

			// Each leftover base is destroyed as a BaseModel2 before it is removed from the
			// player.
			foreach (long baseId in basesToDeleteIds)
			{
				(player.GetBaseModel(baseId) as BaseModel2).Destroy();
				player.RemoveBase(baseId);
			}

			UpdateGenerals(player, data);

			// The current player only initialises missions. Other players also collect ally lords
			// that are stationed on their bases through support missions.
			bool isCurrPlayer = playerName == PlayerModel.CurrPlayer.Name;
			if (isCurrPlayer && data.ContainsKey("missions"))
			{
				MissionsModel missions = new MissionsModel(data, playerName);

				player.InitMissions(missions);
			}

			if (!isCurrPlayer && data.ContainsKey("missions"))
			{
				MissionsModel missions = new MissionsModel(data, playerName);

				player.InitMissions(missions);
				List<LordInfo> lords = GetAllyLords(data, playerName);
				if (lords.Count > 0)
				{
					player.SetAllyGenerals(lords);
				}
			}

			// Guarantees that Missions is never left null, by using an empty model built from null
			// data.
			if (player.Missions == null)
			{
				player.InitMissions(new MissionsModel(null, playerName));
			}

			if (data.ContainsKey("clan"))
			{
				player.UpdateClan(data.GetCommandData("clan").GetString("name"));
			}

			if (data.ContainsKey("fraction"))
			{
				FractionController.UpdateFraction(data, player.Id);
			}
			BuffsDeserializer.UpdateBuffs(data, player.Id);

			BuffsController.EndBuffsBatchChange(player.Id);

			int newBasesCount = player.BasesCount;
			// Capture is logged only for the current player who already had at least one base. For
			// example, 2 bases becoming 3 logs 3, but 0 becoming 1 logs nothing.
			if (oldBasesCount > 0 && newBasesCount > oldBasesCount && player.Name == PlayerModel.CurrPlayer.Name)
			{
				FlurryController.Instance.LogAsteroidCapture(newBasesCount);
			}
		}

		/// <summary>
		/// Keeps lords only from support missions that are not canceled, that target this player
		/// and that have reached the target base. Each kept lord's position is set to the
		/// destination base.
		/// </summary>
		private static List<LordInfo> GetAllyLords(CommandData data, string playerName)
		{
			List<LordInfo> lords = new List<LordInfo>();
			ArrayList missionsData = data.GetArray("missions");
			foreach (CommandData missionData in missionsData)
			{
				MissionInfo missionInfo = MissionsModel.DeserializeMission(missionData);

				SupportMissionInfo supportMissionInfo = missionInfo as SupportMissionInfo;
				if (supportMissionInfo == null)
				{
					continue;
				}

				if (supportMissionInfo.canceled)
				{
					continue;
				}

				if (supportMissionInfo.destination.username != playerName)
				{
					continue;
				}

				if (!supportMissionInfo.isOnTargetBase)
				{
					continue;
				}

				foreach (LordInfo lord in supportMissionInfo.getLords)
				{
					lord.SetPosition(new BaseLordLocation(supportMissionInfo.destination.destinationBase.id));
					lords.Add(lord);
				}
			}
			return lords;
		}

		/// <summary>
		/// Update list of generals.
		/// </summary>
		public static void UpdateGenerals(this PlayerModel player, CommandData data)
		{
			// Without a "lords" section, nothing changes and the existing generals are kept.
			if (data == null || !data.ContainsKey("lords"))
			{
				return;
			}

			BuffsController.StartBuffsBatchChange(player.Id);
			List<long> lordsIds = new List<long>();
			ArrayList lords = data.GetArray("lords");
			foreach (CommandData lordData in lords)
			{
				LordInfo lord = new LordInfo(lordData, player.Id);
				lordsIds.Add(lord.Id);

				// An existing general is updated in place so its object stays the same; otherwise
				// the parsed lord is added.
				LordInfo existingLord = player.GetGeneralById(lord.Id, false);
				if (existingLord != null)
				{
					existingLord.UpdateFrom(lord);
				}
				else
				{
					player.AddGeneral(lord);
				}

				BuffsController.UpdateCaptainsBuffs(lord.Id, player.Id);
			}

			// The walk runs backward so that removing a general does not shift the indices still
			// to be visited.
			for (int i = player.GeneralsCount - 1; i >= 0; --i)
			{
				long lordId = player.GetGeneralByInd(i).Id;
				if (!lordsIds.Contains(lordId))
				{
					player.RemoveGeneral(lordId);
					BuffsController.UpdateCaptainsBuffs(lordId, player.Id);
				}
			}
			BuffsController.EndBuffsBatchChange(player.Id);
			// The notification fires only after the batch is closed.
			PlayerModel.OnCaptainsDeserialized();
		}

		/// <summary>
		/// Create or update another player
		/// </summary>
		/// <param name="data">player data</param>
		/// <param name="playerName">player name</param>
		public static void CreateOrUpdateAnotherPlayer(CommandData data, string playerName)
		{
			// The player payload sits under "data" and the server time under "servt"; the player
			// is never marked current here.
			CommandData playerData = data.GetCommandData("data");
			long servt = data.GetLong("servt");

			CreateOrUpdatePlayer(playerName, playerData, servt, false);
		}

		/// <summary>
		/// Creates new player based on data from command data container.
		/// If player already exists, update some fields.
		/// Used when recieving diplomacy information
		/// </summary>
		/// <param name="data">Container with deserializable data</param>
		/// <param name="defaultAccessLevel">Default access level for base</param>
		/// <returns>Id of new player</returns>
		public static long CreateOrUpdatePlayerFromDiplomacyRelations(CommandData data, ObtainedAccessLevel defaultAccessLevel)
		{
			// A playerType of 1 marks an alien. The name is upper-cased before lookup, so names
			// that differ only by case resolve to one player.
			bool isAlien = (PlayerType)data.GetInt("playerType") == PlayerType.ALIEN;
			string playerName = data.GetString("playerName").ToUpper();

			PlayerModel player = PlayerModel.GetPlayer(playerName);
			if (player == null)
			{
				player = PlayerModel.AddPlayer(playerName, isAlien, false);
			}

			List<long> basesToDeleteIds = new List<long>();
			foreach (IReadonlyBaseModel baseModel in player.Bases)
			{
				basesToDeleteIds.Add(baseModel.Id);
			}

			ArrayList basesData = data.GetArray("bases");

			// baseIndex is the entry's position in the "bases" array and is passed to
			// CreateFromDiplomacy.
			int baseIndex = 0;
			foreach (CommandData baseDiplomacyCommandData in basesData)
			{
				// Unlike the main path, only the "id" key is read here.
				long baseId = baseDiplomacyCommandData.GetInt("id");
				basesToDeleteIds.Remove(baseId);

				BaseModel2 baseModel = BaseModelDeserializer.CreateFromDiplomacy(baseDiplomacyCommandData, player.Id, defaultAccessLevel, baseIndex);

				player.AddOrUpdateBase(baseModel);
				baseModel.Destroy();

				++baseIndex;
			}

			// Bases that the diplomacy data no longer lists are destroyed and removed.
			foreach (long baseId in basesToDeleteIds)
			{
				(player.GetBaseModel(baseId) as BaseModel2).Destroy();
				player.RemoveBase(baseId);
			}

			return player.Id;
		}
	}
}
