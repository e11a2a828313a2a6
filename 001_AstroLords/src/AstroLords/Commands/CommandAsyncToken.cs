/*
 * Delivers a finished command's outcome to the responders queued on its token. Both fire methods
 * dequeue as they go, so each responder is called at most once and a second fire reaches nothing.
 * A responder queued from inside a callback is also reached, because the count is checked again on
 * each pass. If a responder throws, the loop stops and the rest stay queued.
 */
namespace AstroLords.Commands {
	using AstroLords.Services;
	/**
	 * The CommandAsyncToken hands the result or the fault of a command
	 * to the responders queued on it.
	 */
	internal class CommandAsyncToken : AsyncToken {
		#region constructor
		/**
		 * Constructor.
		 * 
		 * Creates a new CommandAsyncToken instance.
		 */
		public CommandAsyncToken() {
		}   
		#endregion

		#region FireFault, FireResult

		/**
		 * Goes through the list of Responders assigned to this CommandAsyncToken
		 * and invokes the fault handler for each of them.
		 * 
		 * @param exception The CommandException instance that represents the error that occurred
		 */
		public void FireFault(CommandException exception) {
			while(responders.Count > 0) {
				Responder responder = responders.Dequeue();
				responder.InvokeFault(exception);
			}
		}

		/**
		 * Goes through the list of Responders assigned to this CommandAsyncToken
		 * and invokes the result handler for each of them.
		 * 
		 * @param response The Response instance associated with this CommandAsyncToken.
		 */
		public void FireResponse(Response response) {
			while(responders.Count > 0) {
				// Dequeuing before invoking removes the responder even if its handler throws.
				Responder responder = responders.Dequeue();
				
				responder.InvokeResult(response);
			}
		}
		#endregion
	}
}
