/*
 * Starts studying a science looked up by name. It sends the level to study, then applies the
 * server's science data to the same ScienceInfo.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;

namespace AstroLords.Commands.Science
{
	public sealed class StudyScienceCommand : TimeoutCommand
	{

		public readonly ScienceInfo science;

		public StudyScienceCommand( string scienceName ) : base( ( int )ServerCommand.ScienceStudy )
		{
			science = ScienceService.GetScience( scienceName );
		}

		protected override void DoPrepareRequest( CommandData data )
		{
			CommandData science = new CommandData();
			science.SetString( "name", this.science.name );
			science.SetInt( "category", ( int )this.science.type );


			int level = this.science.level;
			
			// Activated, completed, suspended and default states ask for the next level, so level
			// 2 sends 3. Any other state sends the current level unchanged.
			if( this.science.state == ScienceState.ACTIVATED || this.science.state == ScienceState.COMPLETED || this.science.state == ScienceState.Default || this.science.state == default( ScienceState ) || this.science.state == ScienceState.SUSPENDED )
				level++;
			
			science.SetInt( "level", level );
			data.SetCommandData( "scienceItem", science );
		}


		protected override Response DoProcessResponse( CommandData data )
		{
			data = data.GetCommandData( "data" );
			science.ApplyCommandData( data );
			// The level drops by one after ApplyCommandData. If the reply carries the studied
			// level, for example 3, the object is left at 2.
			science.level--;
			// The base receives the inner data object, not the full reply.
			return base.DoProcessResponse( data );
		}
	}
}
