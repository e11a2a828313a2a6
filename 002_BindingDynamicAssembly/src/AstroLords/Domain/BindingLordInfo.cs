/*
 * Extends LordInfo so that assigning its level is reported through the holding object, not through
 * itself. Every constructor forwards its arguments to the matching LordInfo constructor and starts
 * the instance unlinked.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Domain;

using System;

namespace BindingDynamicAssembly.AstroLords.Domain
{
[Serializable]
public class BindingLordInfo : global::AstroLords.Domain.LordInfo,IChangedParentBindable
{
	/// <summary>
	/// These two fields hold the owning object and the owner's property that holds this instance.
	/// They are null and empty after construction until code outside sets them.
	/// </summary>
	public object parent;
	public String propertyName;

	public BindingLordInfo () : base()
	{
		parent=null;
		propertyName="";

	}

	public BindingLordInfo (EntityType lordType) : base(lordType)
	{
		parent=null;
		propertyName="";

	}

	public BindingLordInfo (long playerId) : base(playerId)
	{
		parent=null;
		propertyName="";

	}

	public BindingLordInfo (CommandData data, long playerId) : base(data,playerId)
	{
		parent=null;
		propertyName="";

	}

	public BindingLordInfo (CommandData data) : base(data)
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
		// Nothing checks for a null parent before the call.
		Binding.dataChanged (parent, propertyName, "getLevel");
	} }

}

}
