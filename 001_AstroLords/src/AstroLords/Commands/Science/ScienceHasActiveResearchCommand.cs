/*
 * Asks whether any research is active. The boolean under data is stored on the command, and
 * handlers reach it through the response's getCommand.
 */
using Astrolords.Datatypes;
using AstroLords.Services;

namespace AstroLords.Commands.Science
{
	public class ScienceHasActiveResearchResponse : Response
	{
		public ScienceHasActiveResearchResponse(Command command, CommandData data) : base(command, data)
		{
		}
		
		public ScienceHasActiveResearchCommand getCommand{
			get {
				return command as ScienceHasActiveResearchCommand;
			}
		}
	}
	
	
	public class ScienceHasActiveResearchCommand : TimeoutCommand
	{
		public bool isActive;
		
		public ScienceHasActiveResearchCommand() : base((int)ServerCommand.ScienceHasActiveResearch)
		{
		}
		
		protected override Response DoProcessResponse(CommandData data)
		{
			// Read before the response is built, so isActive is already set when handlers run.
			isActive = data.GetBool("data");
			return new ScienceHasActiveResearchResponse(this, data);
		}
	}
}
