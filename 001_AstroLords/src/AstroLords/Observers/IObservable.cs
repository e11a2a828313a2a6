/*
 * Observable subject: adds and removes observers, and has start and end batch-change calls.
 */
namespace AstroLords.Observers
{
	public interface IObservable
	{
		void AddObserver(IObserver observer);
		void RemoveObserver(IObserver observer);
		
		void StartBatchChange();
		
		void EndBatchChange();
	}
}
