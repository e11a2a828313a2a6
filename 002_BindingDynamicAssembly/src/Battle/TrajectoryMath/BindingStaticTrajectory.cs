/*
 * Extends StaticTrajectory with a public owner link returned by getParent and getPropertyName. Its
 * parameterless constructor starts the link null and empty, and nothing here reports changes.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;

namespace BindingDynamicAssembly.Battle.TrajectoryMath
{

[Serializable]
public class BindingStaticTrajectory : global::Battle.TrajectoryMath.StaticTrajectory,IChangedParentBindable
{
	public object parent;
	public String propertyName;

	public BindingStaticTrajectory () : base()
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

}

}
