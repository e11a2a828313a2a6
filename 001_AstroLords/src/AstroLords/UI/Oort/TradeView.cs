/*
 * Serializable view for the trade screen whose only work is exposing its list of scene objects
 * through getViewObjects. Dealloc does nothing.
 */
using System;
using System.Collections.Generic;
using AstroLords;
using UnityEngine;
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.OortCloud;

namespace AstroLords.UI.Oort
{
	[Serializable]
  	public sealed class TradeView : BaseView
  	{
  	  	public List<GameObject> viewObjects;
  
  	  	public TradeView()
  	  	{
			
  	  	}
	
  	  	public override void Dealloc ()
      	{
      	}
  		
  	  	#region implemented abstract members of BaseView
  	  	public override UnityEngine.GameObject[] getViewObjects
  	  	{
  	  	  	get
  	  	  	{
  	  	  	  	// A new array is built from the list on every read.
  	  	  	  	return viewObjects.ToArray();
  	  	  	}
  	  	}
  	  	#endregion
  	}
}
