/*
 * Two hangar commands. One asks to learn a lord skill at the next level. The other sets or removes
 * bot quantities on a captain's ship at a base, choosing the command id from the sign of the
 * quantity.
 */
using System;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using AstroLords.Domain;

namespace AstroLords.Commands.Hangar
{
    public sealed class HangarLearnLordSkill : TimeoutCommand
    {
		public readonly LordInfo lord;
		public readonly SkillInfo skill;
		
        public HangarLearnLordSkill(LordInfo lord, SkillInfo skill) : base((int)ServerCommand.HangarLearnLordSkill)
        {
			this.lord = lord;
			this.skill = skill;
        }
        
        protected override void DoPrepareRequest(CommandData data)
        {
			AppUtils.setIdByCommandData(data, "lordId", lord.Id.ToString());
			data.SetString("name", skill.Name);
			data.SetString("type", skill.Category.ToString());
			// The requested level is one above the skill's current level; for example, a level 2
			// skill sends 3.
			data.SetInt("level", skill.Level + 1);
        }
    }
    
	 public sealed class HangarSetShipBotsCommand : TimeoutCommand
    {
		public readonly long _captainId;
		public readonly long _baseId;
        public readonly int quantity;
		
        public HangarSetShipBotsCommand(long captainId, long baseId, int quantity)
        {
			// The sign picks the command and only the magnitude is sent: -3 becomes
			// HangarUnsetShipBots with quantity 3, while 0 counts as a set. Math.Abs throws
			// OverflowException for int.MinValue.
			_commandId = (int)(quantity >= 0 ? ServerCommand.HangarSetShipBots : ServerCommand.HangarUnsetShipBots);
			_captainId = captainId;
			_baseId = baseId;
            this.quantity = Math.Abs(quantity);
        }
        
        protected override void DoPrepareRequest(CommandData data)
        {
			AppUtils.setIdByCommandData(data, "lordId", _captainId.ToString());
            data.SetInt("quantity", quantity);
			data.SetLong("baseId", _baseId);
        }
    }
}
