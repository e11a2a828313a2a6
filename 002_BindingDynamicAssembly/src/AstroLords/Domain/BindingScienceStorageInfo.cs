/*
 * Extends ScienceStorageInfo so that replacing its studied science is reported through the owning
 * object rather than through itself. Both constructors start it unlinked.
 */
using NLog;
using Astrolords.Datatypes;
using System;

namespace BindingDynamicAssembly.AstroLords.Domain
{
[Serializable]
public class BindingScienceStorageInfo : global::AstroLords.Domain.ScienceStorageInfo,IChangedParentBindable
{
	public object parent;
	public String propertyName;

	public BindingScienceStorageInfo () : base()
	{
		parent=null;
		propertyName="";

	}

	public BindingScienceStorageInfo (CommandData data) : base(data)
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

	public override global::AstroLords.Domain.ScienceInfo studiedScience { set
	{
		// BindingScienceModel.set_scienceStore is the shown caller that hands an owner and
		// "scienceStore" to Binding for objects of this type.
		base.studiedScience = value;
		Binding.dataChanged (parent, propertyName, "studiedScience");
	} }

}

}
