/*
 * Base for result and fault callbacks. The token side calls the internal Invoke methods, and
 * subclasses supply the behaviour by overriding the protected Do methods. Code outside the
 * assembly can therefore implement handlers but not trigger them.
 */
using AstroLords.Services;

namespace AstroLords.Commands {
	/**
	 * A single responder object contains the callbacks that must get invoked in response to a service method call:
	 * the result handler when the call succeeds and the fault handler when it fails.
	 */
	public abstract class CommandResponder {
		protected CommandResponder() {
		}
		protected abstract void DoInvokeResult(Response response);
		protected abstract void DoInvokeFault(CommandException exception);

		internal void InvokeResult(Response response) {
			DoInvokeResult(response);
		}

		internal void InvokeFault(CommandException exception) {
			DoInvokeFault(exception);
		}
	}
}
