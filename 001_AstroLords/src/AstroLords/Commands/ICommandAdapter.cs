/*
 * A single entry point that receives CommandData for an implementer to apply.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
	public interface ICommandAdapter
	{
		void ApplyCommandData(CommandData data);
	}
}
