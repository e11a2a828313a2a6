/*
 * Observer contract, where UpdateData is handed an IObservable instance.
 */
namespace AstroLords.Observers
{
	public interface IObserver
	{
		void UpdateData(IObservable data);
	}
}
