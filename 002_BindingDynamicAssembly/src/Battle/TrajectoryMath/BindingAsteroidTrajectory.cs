/*
 * Extends AsteroidTrajectory with an owner link, the parent and property name returned by
 * getParent and getPropertyName, but adds no setter that reports changes. The constructor passes
 * the command data and spline table to the base and starts unlinked.
 */
using System.Collections.Generic;
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Domain;
using System;

namespace BindingDynamicAssembly.Battle.TrajectoryMath
{
[Serializable]
public class BindingAsteroidTrajectory : global::Battle.TrajectoryMath.AsteroidTrajectory,IChangedParentBindable
{
	public object parent;
	public String propertyName;

	public BindingAsteroidTrajectory (CommandData data, IDictionary<int, global::Battle.TrajectoryMath.SplineTrajectory> splines) : base(data,splines)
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
