/*
 * Base for reusable scene objects. It tracks pool membership and lets subclasses define matching
 * and delayed reuse.
 */
using UnityEngine;

public abstract class PoolItem : MonoBehaviour
{
	public bool IsInPool
	{
		get;
		private set;
	}

	public virtual void Activate()
	{
		IsInPool = false;
	}
	
	public virtual void Deactivate()
	{
		IsInPool = true;
	}
	
	/// <summary>
	/// Using for delayed items destruction, for example mesh busts, or animations.
	/// </summary>
	public virtual bool ReadyForReusage
	{
		// Subclasses can return false while a destruction effect still plays.
		get{ return true; }
	}	
	
	public abstract bool EqualsTo( PoolItem item );
}
