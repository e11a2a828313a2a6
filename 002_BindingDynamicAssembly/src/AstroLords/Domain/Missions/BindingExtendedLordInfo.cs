/*
 * Extends ExtendedLordInfo so that assigning its level is reported through the owning object and
 * the owner's property name kept on the instance. Both constructors pass their arguments straight
 * to the base and leave the link empty.
 */
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.UI;
using AstroLords.Domain.Missions;
using System;
namespace BindingDynamicAssembly.AstroLords.Domain.Missions
{
[Serializable]
public class BindingExtendedLordInfo : global::AstroLords.Domain.Missions.ExtendedLordInfo,IChangedParentBindable
{
	/// <summary>
	/// These fields are public so the owner can set them. They stay null and empty until then.
	/// </summary>
	public object parent;
	public String propertyName;

	public BindingExtendedLordInfo (global::AstroLords.Domain.LordInfo lord, string playerName, long playerId, PlayerType playerType) : base(lord,playerName,playerId,playerType)
	{
		parent=null;
		propertyName="";

	}

	public BindingExtendedLordInfo (Astrolords.Datatypes.CommandData data, long playerId) : base(data,playerId)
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
		// The report names the owner's property first and "getLevel" second.
		Binding.dataChanged (parent, propertyName, "getLevel");
	} }

}

}
