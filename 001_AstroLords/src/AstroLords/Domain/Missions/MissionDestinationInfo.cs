/*
 * Base for mission destinations: a null payload leaves the object empty, otherwise the constructor
 * runs the virtual ApplyCommandData, a no-op here, for subclasses to override.
 */
using AstroLords.Commands;
using Astrolords.Datatypes;
using UnityEngine;
namespace AstroLords.Domain.Missions
{
	public class MissionDestinationInfo : DomainObject, ICommandAdapter
	{
		protected MissionDestinationInfo ()
		{
		}
		
		public MissionDestinationInfo (CommandData data) : this()
		{
			if (data == null)
				return;
			ApplyCommandData (data);
		}
		
		public virtual void ApplyCommandData (CommandData data)
		{
		}
		
	}
}
