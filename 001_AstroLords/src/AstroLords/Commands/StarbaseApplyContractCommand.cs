/*
 * Applies a contract to an officer at a base. It uses the hangar store command when
 * officerInStoreOrLord is true and the starbase command otherwise.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;

using AstroLords.Cards;
using AstroLords.Services;

namespace AstroLords.Commands
{
	public class StarbaseApplyContractCommand : TimeoutCommand
	{
		public readonly int baseId;
		public readonly ContractModel contract;
		public readonly OfficerModel officer;
		
		public StarbaseApplyContractCommand(bool officerInStoreOrLord, int baseId, ContractModel contract, OfficerModel officer) : base((int)(officerInStoreOrLord ? ServerCommand.HangarApplyContractStore : ServerCommand.StarbaseApplyContract))
		{
			this.baseId = baseId;
			this.contract = contract;
			this.officer = officer;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetInt("baseId", baseId);
			data.SetInt("contractId", contract.id);
			data.SetInt("officerId", officer.id);
		}
		
		protected override Response DoProcessResponse(CommandData data)
		{
			// The hangar and store refresh is requested before the response is built, so it starts
			// whenever this reply takes the response path.
			HangarService.Instance.updateHangarAndStore();

			return base.DoProcessResponse(data);
		}
	}
}
