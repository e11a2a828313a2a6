/*
 * Extends LinearTrajectory with a public owner link that getParent and getPropertyName return. No
 * setter here reports changes, and the constructor leaves the link null and empty.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;

namespace BindingDynamicAssembly.Battle.TrajectoryMath
{

[Serializable]
public class BindingLinearTrajectory : global::Battle.TrajectoryMath.LinearTrajectory,IChangedParentBindable
{
	public object parent;
	public String propertyName;

	public BindingLinearTrajectory (CommandData data) : base(data)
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
