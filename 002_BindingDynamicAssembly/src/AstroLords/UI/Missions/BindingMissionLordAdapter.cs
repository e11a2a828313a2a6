/*
 * Extends MissionLordAdapter with an owner link and level reporting, so assigning the level is
 * reported through the owning object and property name. Both constructors mirror those of
 * BindingExtendedLordInfo and start unlinked.
 */
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.UI;
using AstroLords.Domain.Missions;
using System;

namespace BindingDynamicAssembly.AstroLords.UI.Missions
{
[Serializable]
public class BindingMissionLordAdapter : global::AstroLords.UI.Missions.MissionLordAdapter,IChangedParentBindable
{
	/// <summary>
	/// These fields are set from outside. Until then the level notice carries a null owner and an
	/// empty name.
	/// </summary>
	public object parent;
	public String propertyName;

	public BindingMissionLordAdapter (Astrolords.Datatypes.CommandData data, long playerId) : base(data,playerId)
	{
		parent=null;
		propertyName="";

	}

	public BindingMissionLordAdapter (global::AstroLords.Domain.LordInfo lord, string playerName, long playerId, PlayerType playerType) : base(lord,playerName,playerId,playerType)
	{
		parent=null;
		propertyName="";

	}

	public override object getParent()
	{
		return parent;
	}

	public override String getPropertyName()
	{
		return propertyName;
	}

	public override int getLevel { set
	{
		base.getLevel = value;
		Binding.dataChanged (parent, propertyName, "getLevel");
	} }

}

}
