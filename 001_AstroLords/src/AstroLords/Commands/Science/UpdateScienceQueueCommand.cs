/*
 * Sends the research queue as an array of entries, each holding a name, a category and a target
 * level. The entries are built from the ordered list of science names.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;

namespace AstroLords.Commands.Science
{
	public sealed class UpdateScienceQueueCommand : TimeoutCommand
	{
		public List<string> queue;

		public UpdateScienceQueueCommand ( List<string> queue) : base( ( int )ServerCommand.ScienceUpdateQueue )
		{
			this.queue = queue;
		}

		protected override void DoPrepareRequest( CommandData data )
		{
			List<CommandData> commandDataQueue = new List<CommandData>();

			CommandData queueItemData;
			for( int i = 0; i < queue.Count; i++ ) {
				
				string scienceName = queue[i];
				ScienceInfo science = ScienceService.GetScience( scienceName );
				
				queueItemData = new CommandData();
				queueItemData.SetString("name",  scienceName  );
				queueItemData.SetInt("category",  (int)science.config.type);

				// The target is the current level plus one, plus one more if this science is being
				// studied, plus one for each earlier copy in the queue. For example, at level 2,
				// being studied and queued twice, the first entry gets 4 and the second gets 5.
				int level = science.level + 1;
				if (ScienceService.StudiedScience == scienceName)
					level++;
				
				for (int j = 0; j < i; j++) {
					if (queue[j] == scienceName)
						level++;
				}
				
				queueItemData.SetInt("level", level);
				commandDataQueue.Add( queueItemData );
			}
			
			
			data.SetArray( "queue", new ArrayList( commandDataQueue ) );
		}
		
	}
}
