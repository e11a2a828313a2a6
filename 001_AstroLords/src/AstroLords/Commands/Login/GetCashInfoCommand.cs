/*
 * Fetches account currency data with the GetAccountData command. The response reads three amounts
 * and three discount values from the reply's nested "data" object. GetCashInfo then pushes all six
 * into the current player's entity counts before returning the response.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Services;
using UnityEngine;
using AstroLords.Player;

namespace AstroLords.Commands.Login
{
    public class GetCashInfoCommandResponse : Response
    {
        public int deuterium;
        public int tritium;
        public int credits;

        public int deuteriumDiscount;
        public int tritiumDiscount;
        public int creditsDiscount;

        public GetCashInfoCommandResponse(Command command, CommandData data) : base(command, data)
        {
            // The base constructor already received the outer reply before this body runs;
            // reassigning the parameter only changes which object the reads below use.
            data = data.GetCommandData("data");
            deuterium = data.GetInt("deuterium");
            tritium = data.GetInt("tritium");
            credits = data.GetInt("credits");
            deuteriumDiscount = data.GetInt("deuteriumDiscount");
            tritiumDiscount = data.GetInt("tritiumDiscount");
            creditsDiscount = data.GetInt("creditsDiscount");
        }
    }

    public sealed class GetCashInfo : TimeoutCommand
    {
        public GetCashInfo() : base((int)ServerCommand.GetAccountData)
        {

        }

        /// <summary>
        /// The player model is updated while the response is processed, so the new counts are in
        /// place before any responder sees the response.
        /// </summary>
        protected override Response DoProcessResponse(CommandData data)
        {
            GetCashInfoCommandResponse response = new GetCashInfoCommandResponse(this, data);
            PlayerModel.CurrPlayer.ChangeEntitiesCount(EntityType.Deuterium, response.deuterium);
            PlayerModel.CurrPlayer.ChangeEntitiesCount(EntityType.Tritium, response.tritium);
            PlayerModel.CurrPlayer.ChangeEntitiesCount(EntityType.Credits, response.credits);
            PlayerModel.CurrPlayer.ChangeEntitiesCount(EntityType.DeuteriumDiscount, response.deuteriumDiscount);
            PlayerModel.CurrPlayer.ChangeEntitiesCount(EntityType.TritiumDiscount, response.tritiumDiscount);
            PlayerModel.CurrPlayer.ChangeEntitiesCount(EntityType.CreditsDiscount, response.creditsDiscount);


            return response;
        }
    }
}
