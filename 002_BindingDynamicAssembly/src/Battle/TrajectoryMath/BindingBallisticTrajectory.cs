/*
 * Extends BallisticTrajectory with a public owner link that getParent and getPropertyName return.
 * It reports no changes itself, and its constructor starts the link null and empty.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;

namespace BindingDynamicAssembly.Battle.TrajectoryMath
{

[Serializable]
public class BindingBallisticTrajectory : global::Battle.TrajectoryMath.BallisticTrajectory,IChangedParentBindable
{
	public object parent;
	public String propertyName;

	public BindingBallisticTrajectory (CommandData data) : base(data)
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
