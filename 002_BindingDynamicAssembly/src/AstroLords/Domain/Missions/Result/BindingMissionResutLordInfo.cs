/*
 * Extends MissionResutLordInfo with the same owner link and level reporting as the other lord
 * bindings. Its only constructor takes command data and a player id and passes both to the base.
 */
using AstroLords.Domain;
using Astrolords.Datatypes;
using AstroLords.Domain.Missions.Result;
using System;
namespace BindingDynamicAssembly.AstroLords.Domain.Missions.Result
{


[Serializable]
public class BindingMissionResutLordInfo : global::AstroLords.Domain.Missions.Result.MissionResutLordInfo,IChangedParentBindable
{
	public object parent;
	public String propertyName;

	public BindingMissionResutLordInfo (CommandData data, long playerId) : base(data,playerId)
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
		// A notice is sent on every assignment, including one that repeats the current level.
		Binding.dataChanged (parent, propertyName, "getLevel");
	} }

}

}
