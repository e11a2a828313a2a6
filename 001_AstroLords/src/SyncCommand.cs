/*
 * Asks the server for fresh player and base data and routes each piece of the reply into the
 * matching model or controller. Most public methods only choose which entities to request, as
 * category, id and config-name triples, and then hand them to SendUpdateEntities.
 * SendUpdateEntities sends one LoadBasesData command and keeps the triples together with the
 * caller's handler. OnSyncResponse then reads the reply's data array by position against that list
 * before calling the handler.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;


using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base.Logic;
using AstroLords.Clans;
using AstroLords.Battle;
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Fractions;
using AstroLords.Player;
using AstroLords.Tutorial;

public class SyncCommand
{
    public const bool QuestsAnticipationSync = true;

    /// <summary>
    /// UserStorageConfig and AsteroidStorageConfig carry the same name, so OnSyncResponse tells
    /// them apart only by entity category. Config names are compared with ==, which for strings
    /// compares values.
    /// </summary>
    public static string UserStorageConfig = "storage";
    private static string AsteroidStorageConfig = "storage";
    private static string BuffsConfig = "buffs";
    private static string FractionConfig = "fraction";
    private static string ClanConfig = "clan";
    private static string BasesPositions = "basesPosition";
    private static List<RequestData> _sentRequests = new List<RequestData>();

    public static void Send(NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler = null)
    {
        Debug.Log("send sync");

        // A null list sends an empty requestedEntities array and leaves RequestData.Entities null.
        SendUpdateEntities(null, responseHandler);
    }

    public static void SendOrQueue()
    {
        // No request goes out while BattleClient reports an entered battle. The reload is handed
        // to BattleClient instead.
        if (!BattleClient.BattleEntered)
        {
            Send();
        }
        else
        {
            BattleClient.LoadbaseDataAfterLeavingBattle();
        }
    }

    public static void SendUpdateGenerals(NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler = null)
    {
        CommandData command = new CommandData(ServerCommand.HangarGetLords);
        // The caller's handler is passed to SendToServer as a separate argument here, unlike
        // SendUpdateEntities, which calls it from OnSyncResponse. The lambda first stores the
        // generals for the current player and then notifies the popup.
        NetworkCommandsProcessor.SendToServer(command,
            (responseData, requestData) =>
            {
                BaseModel.DeserializeGenerals(responseData, PlayerModel.CurrPlayer.Id);
                SendMissionWithCaptainsPopup.OnGetGenerals();
            },
            responseHandler
        );
    }

    public static void SendAnticipateNotifications(NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler = null)
    {
        // Id -2 is not the -1 sentinel, so SendUpdateEntities writes it as the "id" key. The reply
        // for the basesPosition config is not applied to any model; only the handler sees it.
        SendUpdateEntities(new List<RequestedEntity> { new RequestedEntity(EntityCategory.User, -2, BasesPositions) }, responseHandler);
    }

    public static void SendUpdateEverything()
    {
        Debug.Log("send sync everything");

        // Uses the server-ready command instead of LoadBasesData. The reply therefore bypasses
        // OnSyncResponse and goes whole to BaseModel.SyncFromServerReady, and no caller handler is
        // accepted.
        CommandData command = NetworkCommandsProcessor.GetSendServerReadyCommand();
        NetworkCommandsProcessor.SendToServer(command,
            (response, request) =>
            {
                BaseModel.SyncFromServerReady(response);
            });
    }

    public static void SendUpdateBasesLocations(NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler = null)
    {
        // Uses the same config as SendAnticipateNotifications but with id -1, so no "id" key is
        // sent.
        SendUpdateEntities(new List<RequestedEntity> { new RequestedEntity(EntityCategory.User, -1, BasesPositions) }, responseHandler);
    }

    public static void SendUpdateBuffs(NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> { new RequestedEntity(EntityCategory.User, -1, BuffsConfig) }, responseHandler);
    }

    public static void SendUpdateUserStorage(NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> { new RequestedEntity(EntityCategory.User, -1, UserStorageConfig) }, responseHandler);
    }

    public static void SendUpdateBaseStorage(long baseId, NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> { new RequestedEntity(EntityCategory.Asteroid, baseId, AsteroidStorageConfig) }, responseHandler);
    }

    public static void SendUpdateBase(long baseId, NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler = null)
    {
        // A null config sends no "config" key, and OnSyncResponse then passes the reply element to
        // UpdateBaseFromCommandData.
        SendUpdateEntities(new List<RequestedEntity> { new RequestedEntity(EntityCategory.Asteroid, baseId, null) }, responseHandler);
    }

    public static void SendUpdateClan(NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> { new RequestedEntity(EntityCategory.User, -1, ClanConfig) }, responseHandler);
    }

    public static void SendUpdateFraction(NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler = null)
    {
        SendUpdateEntities(new List<RequestedEntity> { new RequestedEntity(EntityCategory.User, -1, FractionConfig) }, responseHandler);
    }

    public static void SendUpdateBaseStorageAndUserStorageByBase(long baseId, NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler = null)
    {
        // Order matters because the reply's data array is read by index. Element 0 goes to this
        // base's storage and element 1 to the user storage.
        SendUpdateEntities(new List<RequestedEntity> { new RequestedEntity(EntityCategory.Asteroid, baseId, AsteroidStorageConfig), new RequestedEntity(EntityCategory.User, -1, UserStorageConfig) }, responseHandler);
    }

    public static void SendUpdateBaseStorageAndUserStorageByBuilding(long buildingId, NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler = null)
    {
        // The base id comes from BaseView2.ShownPlayer, not from the PlayerModel.CurrPlayer used
        // elsewhere in this class.
        long baseId = BaseView2.ShownPlayer.GetBaseIdByBuildingId(buildingId);
        SendUpdateBaseStorageAndUserStorageByBase(baseId, responseHandler);
    }

    /// <summary>
    /// A single requested item. An Id of -1 means no id is sent, and a null or empty Config means
    /// no config is sent.
    /// </summary>
    private struct RequestedEntity
    {
        public EntityCategory Category;
        public long Id;
        public string Config;

        public RequestedEntity(EntityCategory category, long id, string config)
        {
            Category = category;
            Id = id;
            Config = config;
        }
    }

    /// <summary>
    /// Pairs the requested list with the caller's handler, so the reply can be decoded in the same
    /// order the items were asked for.
    /// </summary>
    private struct RequestData
    {
        public List<RequestedEntity> Entities;
        public NetworkCommandsProcessor.SendToServerResponseDelegate ResponseHandler;

        public RequestData(List<RequestedEntity> entities, NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler)
        {
            Entities = entities;
            ResponseHandler = responseHandler;
        }
    }

    /// <summary>
    /// Sends a requestedEntities array with one entry per item, in list order, each carrying the
    /// category name plus an optional id and config. The caller's handler is not passed to
    /// SendToServer. Instead the lambda captures the RequestData, and OnSyncResponse calls the
    /// handler after applying the reply.
    /// </summary>
    private static void SendUpdateEntities(List<RequestedEntity> entitiesToUpdate, NetworkCommandsProcessor.SendToServerResponseDelegate responseHandler = null)
    {
        CommandData command = new CommandData(ServerCommand.LoadBasesData);
        ArrayList entitiesSyncData = new ArrayList();
        if (entitiesToUpdate != null)
        {
            for (int i = 0; i < entitiesToUpdate.Count; i++)
            {
                CommandData entitySyncData = new CommandData();
                entitySyncData.SetString("category", Entity.EntityCategoryToName(entitiesToUpdate[i].Category));
                if (entitiesToUpdate[i].Id != -1)
                {
                    entitySyncData.SetLong("id", entitiesToUpdate[i].Id);
                }

                if (!string.IsNullOrEmpty(entitiesToUpdate[i].Config))
                {
                    entitySyncData.SetString("config", entitiesToUpdate[i].Config);
                }

                entitiesSyncData.Add(entitySyncData);
            }
        }
        command.SetArray("requestedEntities", entitiesSyncData);

        RequestData requestDataStruct = new RequestData(entitiesToUpdate, responseHandler);
        NetworkCommandsProcessor.SendToServer(command,
            (responseData, requestData) =>
            {
                OnSyncResponse(responseData, requestDataStruct);
            }
        );

        _sentRequests.Add(requestDataStruct);
    }

    private static void OnSyncResponse(CommandData responseData, RequestData requestData)
    {
        // Only a reply with isPartial set to true is applied to the models. Any other reply,
        // including one without the key, just reaches the handler.
        if (responseData.ContainsKey("isPartial") && responseData.GetBool("isPartial"))
        {
            ArrayList user_data = responseData.GetArray("data");
            // Expects the data array to hold at least one element per requested entity, in request
            // order, with element i matched to Entities[i].
            for (int i = 0; i < requestData.Entities.Count; i++)
            {
                // The as cast yields null for an element that is not a CommandData, and that null
                // is passed on to the update call.
                CommandData entityRequestedSyncData = user_data[i] as CommandData;
                switch (requestData.Entities[i].Category)
                {
                    case EntityCategory.User:
					{
						// User configs are distinguished by name only. A config matching none of
						// these branches is skipped without any log.
						if (requestData.Entities[i].Config == ClanConfig)
						{
							ClanController.UpdateClan(entityRequestedSyncData);
						}
						else if (requestData.Entities[i].Config == FractionConfig)
						{
							FractionController.UpdateFraction(entityRequestedSyncData, PlayerModel.CurrPlayer.Id);
						}
						else if (requestData.Entities[i].Config == UserStorageConfig)
						{
							BaseModel.UpdateUserStorageFromCommandData(entityRequestedSyncData, true, -1, PlayerModel.CurrPlayer.Id);
						}
						else if (requestData.Entities[i].Config == BuffsConfig)
						{
							BuffsDeserializer.UpdateBuffs(entityRequestedSyncData, PlayerModel.CurrPlayer.Id);
						}
						else if (requestData.Entities[i].Config == BasesPositions)
						{
						}
						break;
					}
                    case EntityCategory.Building:
                        Debug.Log("Building update not impelmented");
                        break;
                    case EntityCategory.Asteroid:
                        {
                            long baseID = requestData.Entities[i].Id;

                            // Example: SendUpdateBaseStorageAndUserStorageByBase(42) requests
                            // Asteroid 42 "storage" and then User -1 "storage". So data[0] is
                            // handled here with false and base 42, and data[1] goes to the User
                            // branch with true and -1.
                            if (requestData.Entities[i].Config == AsteroidStorageConfig)
                            {
                                BaseModel.UpdateUserStorageFromCommandData(entityRequestedSyncData, false, baseID, PlayerModel.CurrPlayer.Id);
                            }
							else if (string.IsNullOrEmpty(requestData.Entities[i].Config))
							{
								// Reached for requests with no config, such as those sent by
								// SendUpdateBase.
								BaseModelDeserializer.UpdateBaseFromCommandData(requestData.Entities[i].Id, entityRequestedSyncData);
							}
                            break;
                        }
                }
                
            }

            if (requestData.ResponseHandler != null)
            {
                // In both branches the handler receives null as its request argument, not the
                // request that was sent.
                requestData.ResponseHandler(responseData, null);
            }
        }
        else
        {
            if (requestData.ResponseHandler != null)
            {
                requestData.ResponseHandler(responseData, null);
            }
        }
    }
}
