/*
 * Extends SplineTrajectory with a public owner link returned by getParent and getPropertyName,
 * without any change-reporting setter. Both constructors forward to the base and start unlinked.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;

namespace BindingDynamicAssembly.Battle.TrajectoryMath
{

[Serializable]
public class BindingSplineTrajectory : global::Battle.TrajectoryMath.SplineTrajectory,IChangedParentBindable
{
	public object parent;
	public String propertyName;

	/// <summary>
	/// id defaults to -1 when omitted and is passed to the base unchanged.
	/// </summary>
	public BindingSplineTrajectory (int travelDuration, Vector2[] controlPoints, long creationServerTime, int id = -1) : base(travelDuration,controlPoints,creationServerTime,id)
	{
		parent=null;
		propertyName="";

	}

	public BindingSplineTrajectory (CommandData data, long creationServerTime) : base(data,creationServerTime)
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
