using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Services
{
	public interface IResultDataAdapter<T>
	{
		T AdaptCommandData(CommandData data);
	}
	
	public delegate void ResponderFaultHandler(ServiceException exception);
	
	public delegate void ResponderCommandResultHandler<T>(T command) where T: Command;
}
