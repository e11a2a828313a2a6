using System;
using AstroLords.Observers;

/// <summary>
/// Records which resource type and base last changed before notifying; the end of a batch notifies
/// with None and -1.
/// </summary>
public class OneResourceObservable : Observable {
	public long BaseId { get; private set; }
	public EntityType Type { get; private set; }
	
	public void NotifyObservers(EntityType type, long baseId) {
		Type = type;
		BaseId = baseId;
		NotifyObservers();
	}
	
	protected override void EndBatchChangeVirtual () {
		base.EndBatchChangeVirtual();
		NotifyObservers(EntityType.None, -1);
	}
}
