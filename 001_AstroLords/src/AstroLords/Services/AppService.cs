/*
 * Static facade that groups client-to-server requests by game area: profile, hangar, base, trade,
 * radar and auction. Most methods build one command object, pass it to Command.Execute or
 * Command.ExecuteWithUIResponder, and return the resulting AsyncToken so callers can chain
 * responders onto it. Quest activation is the exception: it sends raw CommandData through
 * NetworkCommandsProcessor and handles the reply itself. AsyncToken, declared at the bottom, is
 * the fluent responder queue that the token-returning methods hand back.
 */
using AstroLords.Commands;
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;

namespace AstroLords.Services
{
	public static class AppService
	{
		
		public static class ProfileService
		{
			/// <summary>
			/// Sends the same ProfileOtherUserInspectCommand as ProfileOtherUserInspectWithErrors.
			/// The two differ only in that this one goes through ExecuteWithUIResponder and the
			/// other through plain Execute.
			/// </summary>
			public static AsyncToken ProfileOtherUserInspect (string interactingUserName) 
			{
				return Command.ExecuteWithUIResponder( new ProfileOtherUserInspectCommand(interactingUserName) );
			}
			
			public static AsyncToken ProfileOtherUserInspectWithErrors (string interactingUserName) 
			{
				return Command.Execute( new ProfileOtherUserInspectCommand(interactingUserName) );
			}
			
			public static AsyncToken GetProfileDataCommand ()
			{
				return Command.Execute( new Commands.Profile.ProfileGetProfileDataCommand () );
			}

			public static AsyncToken GetPersonalDataCommand ()
			{
				return Command.Execute( new ProfileGetPersonalDataCommand () );
			}
			
			public static AsyncToken GetBattleRepeats (string playerName)
			{
				return Command.Execute( new ProfileGetBattleRepeatsCommand (playerName) );
			}
	        
	        public static AsyncToken SaveBattleRepeat (string battleId, string name)
            {
                return Command.ExecuteWithUIResponder( new SaveBattleRepeatCommand (battleId, name) );
            }

            public static AsyncToken DeleteBattlerRepeat (RepeatInfo battleRepeat)
	        {
                return Command.Execute( new DeleteBattlerRepeatCommand (battleRepeat) );
            }

            /// <summary>
            /// The name is upper-cased before the command is built, the same way union offers
            /// upper-case the sender's username. A null name throws NullReferenceException here.
            /// </summary>
            public static AsyncToken GetOtherProfile (string interactingUserName)
            {
                return Command.Execute( new GetOtherProfileCommand(interactingUserName.ToUpper()) );
            }
            
            public static AsyncToken SendUserGift (string name, string type, GiftCategory category, string text, int deuterium)
            {
                return Command.Execute( new SendUserGiftCommand (name, type, category, text, deuterium) );
            }
            
            public static AsyncToken ChangeUserPassword (string currentPassword, string newPassword)
            {
                return Command.Execute( new ChangeUserPasswordCommand (currentPassword, newPassword) );
            }
			
			/// <summary>
			/// Sends the raw command directly rather than a Command object, so no AsyncToken is
			/// returned and callers cannot attach responders. The outcome is handled only in
			/// OnQuestCardActivatedResponse.
			/// </summary>
			public static void ActivateQuest(long id)
	        {
				CommandData cmd = new CommandData (ServerCommand.ProfileActivateQuest);
				// The id travels in the request so the response handler can read it back from
				// requestData.
				cmd.SetLong("id", id);
				
				NetworkCommandsProcessor.SendToServer(cmd, OnQuestCardActivatedResponse);
	        }
	        
	        private static void OnQuestCardActivatedResponse(CommandData responseData, CommandData requestData)
	        {
				string error = NetworkCommandsProcessor.GetError(responseData);
				
				// Any error ends the handler without touching the cards. Only
				// QUEST_IS_ALREADY_ACTIVE shows an alert, and other errors are silent.
				if(!string.IsNullOrEmpty(error))
				{
					if(error == "QUEST_IS_ALREADY_ACTIVE")
					{
						PopUpController.Instance.showAlertWithMessageKey("QUEST_IS_ALREADY_ACTIVE");
					}
					
					return;
				}
				
				// On success the alert is shown first, then the activated card is removed from the
				// current player using the id taken from the request.
				PopUpController.Instance.showAlertWithMessageKey("QUEST_ACTIVATION_ALERT");
				
				int id = requestData.GetInt("id");
				AstroLords.Player.PlayerModel.CurrPlayer.RemoveCard(id);
			}
		}
		
		public static class HangarService
		{
			public static AsyncToken StarbaseCompleteRepairing(int baseId) 
			{
				return Command.ExecuteWithUIResponder( new StarbaseCompleteRepairingCommand (baseId) );
			}
		}
		
		public static class BaseService
		{
			public static void LoadBaseDatas (Response response = null)
			{
				SyncCommand.Send(null);
			}
			
			private static void OnResourceTransportationResponse (Astrolords.Datatypes.CommandData responseData, Astrolords.Datatypes.CommandData requestData)
            {
            }
			
			/// <summary>
			/// Before the command is built from the same list, each resource's quantity is run
			/// through SpoilingController.PreSpoil for the source base and passed to SetQuantity.
			/// </summary>
			public static AsyncToken BaseTransportResources(long sourceBaseId, long destinationBaseId, System.Collections.Generic.List<AstroLords.Domain.ResourceInfo> resources, bool improved, float tax)
            {
                foreach (AstroLords.Domain.ResourceInfo res in resources)
                {
                    res.SetQuantity (SpoilingController.PreSpoil (res.quantity, res.type, sourceBaseId));
                }
                
                // AddResponder returns the same token, so OnResourceTransportationResponse is
                // queued ahead of any responders the caller adds afterwards.
                return Command.ExecuteWithUIResponder( new BaseTransportResourcesCommand (sourceBaseId, destinationBaseId, resources, improved, tax) )
	            .AddResponder(new BareCommandDataResponder(OnResourceTransportationResponse));
	        }
		}
	
		/// <summary>
		/// Every trade call goes through ExecuteWithUIResponder.
		/// </summary>
		public static class TradeService
		{
			public static AsyncToken TradeGetMarket()
			{
				return Command.ExecuteWithUIResponder( new Commands.OortCloud.TradeGetMarketCommand () );
			}
			
			public static AsyncToken TradeMakePurchase(long quantity, long lotId, string username, long baseId, long playerBaseId, EntityType type)
			{
				return Command.ExecuteWithUIResponder( new Commands.OortCloud.TradeMakePurchaseCommand (quantity, lotId, username, baseId, playerBaseId, type) );
			}
			
			public static AsyncToken TradeAddMarketLot(long baseId, int quantity, int price, EntityType type)
			{
				return Command.ExecuteWithUIResponder( new Commands.OortCloud.TradeAddMarketLotCommand (baseId, quantity, price, type) );
			}

            public static AsyncToken TradeCancelMarketLot (long baseId, long lotId, EntityType type, long quantity)
            {
                return Command.ExecuteWithUIResponder( new Commands.OortCloud.TradeCancelMarketLotCommand (baseId, lotId, type, quantity) );
            }
			
			public static AsyncToken TradeIncreaseAutoPurchaseSlotLimit()
			{
				return Command.ExecuteWithUIResponder( new Commands.OortCloud.TradeIncreaseAutoPurchaseSlotLimitCommand () );
			}
			
			/// <summary>
			/// packSize defaults to 1 when omitted and is forwarded unchanged to the command.
			/// </summary>
			public static AsyncToken TradeAddAutoPurchaseSlot(long baseId, long quantity, long price, EntityType type, long packSize = 1)
			{
				return Command.ExecuteWithUIResponder( new Commands.OortCloud.TradeAddAutoPurchaseSlotCommand (baseId, quantity, price, type, packSize) );
			}
			
			public static AsyncToken TradeCancelAutoPurchaseSlot(long baseId, long slotId)
			{
				return Command.ExecuteWithUIResponder( new Commands.OortCloud.TradeCancelAutoPurchaseSlotCommand (baseId, slotId) );
			}
			
			public static AsyncToken TradeIncreaseExtraSlotsQuantity(long baseId)
			{
				return Command.ExecuteWithUIResponder( new Commands.OortCloud.TradeIncreaseExtraLotsQuantityCommand (baseId) );
			}
			
			
			public static AsyncToken TradeFakeSet(long baseId)
			{
				return Command.ExecuteWithUIResponder( new Commands.OortCloud.TradeFakeSetCommand (baseId) );
			}
		}
		
		public static class RadarService
		{
			public static AsyncToken RadarGetActualBasesState(long baseId, long targetBaseId, AstroLords.Domain.Diplomacy.PlayerType playerType, string playerName)
			{
				return Command.Execute( new Commands.OortCloud.RadarGetActualBasesStateCommand (baseId, targetBaseId, playerType, playerName) );
			}
		}
		
		public static class AuctionService
		{
			public static AsyncToken GetAuctionCommand()
			{
				return Command.ExecuteWithUIResponder( new Commands.Auction.AuctionGetCommand() );
			}

			public static AsyncToken MakeBidCommand(string lotId, int lotBid)
			{
				return Command.ExecuteWithUIResponder( new Commands.Auction.AuctionMakeBidCommand (lotId, lotBid) );
			}
		}
	}
	
	/// <summary>
	/// Fluent holder for response handlers. Every Add method enqueues one responder and returns
	/// this same token, so calls can be chained, as in
	/// Execute(...).AddResponder(...).AddSuccessResponder(...).
	/// </summary>
	public abstract class AsyncToken
	{
		/// <summary>
		/// First-in, first-out queue that is readonly and created in the constructor, so it is
		/// never null. Subclasses read it through this protected field.
		/// </summary>
		protected readonly Queue<Responder> responders;
		
	    public AsyncToken ()
	    {
            responders = new Queue<Responder>();
	    }
	    
	    public AsyncToken AddResponder (Responder responder)
	    {
            responders.Enqueue (responder);
            return this;
	    }
	    
	    /// <summary>
	    /// Both this method and AddSuccessResponder wrap their delegate in a
	    /// BareCommandDataResponder, one through the raw CommandData callback type and the other
	    /// through an Action&lt;bool&gt;.
	    /// </summary>
	    public AsyncToken AddCommandDataResponder(NetworkCommandsProcessor.SendToServerResponseDelegate response)
	    {
            responders.Enqueue ( new BareCommandDataResponder (response) );
            return this;
	    }
	    
	    public AsyncToken AddSuccessResponder (Action<bool> response)
	    {
            responders.Enqueue( new BareCommandDataResponder (response) );
            return this;
	    }
	    
	    /// <summary>
	    /// Convenience overloads for lambdas: each wraps the handlers in the matching responder
	    /// type before enqueueing, and faultHandler defaults to null where it is optional.
	    /// </summary>
	    public AsyncToken AddResponder (ResponderResultHandler resultHandler, ResponderFaultHandler faultHandler = null)
	    {
            return this.AddResponder( new Responder (resultHandler, faultHandler) );
	    }
	    
	    public AsyncToken AddResponder<T> (ResponderResultHandler<T> resultHandler, ResponderFaultHandler faultHandler = null) where T : Response
	    {
            return this.AddResponder( new Responder<T> (resultHandler, faultHandler) );
	    }
	    
	    /// <summary>
	    /// Transition responders also carry caller data of type T1 alongside the handler, which
	    /// takes a TransitionResponse&lt;T1, T2&gt;. The overload below adds a fault handler.
	    /// </summary>
	    public AsyncToken AddResponderWithTransition<T1, T2> (T1 data, ResponderResultHandler<TransitionResponse<T1, T2>> resultHandler) where T2 : Response
	    {
	        return this.AddResponder( new TransitionResponder<T1, T2> (data, resultHandler) );
	    }
	    
	    public AsyncToken AddResponderWithTransition<T1, T2> (T1 data, ResponderResultHandler<TransitionResponse<T1, T2>> resultHandler, ResponderFaultHandler faultHandler) where T2 : Response
	    {
	        return this.AddResponder( new TransitionResponder<T1, T2> (data, resultHandler, faultHandler) );
	    }

	    /// <summary>
	    /// Command responders take a handler typed on the Command subclass T rather than on a
	    /// Response. The next overload adds a fault handler.
	    /// </summary>
	    public AsyncToken AddResponderWithCommand<T>(ResponderCommandResultHandler<T> resultHandler) where T : Command
	    {
	        return this.AddResponder( new CommandResponder<T> (resultHandler) );
	    }

	    public AsyncToken AddResponderWithCommand<T>(ResponderCommandResultHandler<T> resultHandler, ResponderFaultHandler faultHandler) where T : Command
	    {
	        return this.AddResponder( new CommandResponder<T> (resultHandler, faultHandler) );
	    }
	}
}
