/*
 * Popup handler that also receives untyped start arguments through OnStart.
 */
namespace AstroLords.UI
{
	public interface IPopUpStartHandler : IPopUpHandler
	{
		void OnStart (object[] args);
	}
}
