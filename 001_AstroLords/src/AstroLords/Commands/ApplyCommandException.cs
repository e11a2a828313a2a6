/*
 * Command exception whose ToString gives only a message: the wrapped exception's message if there
 * is one, otherwise its own.
 */
using System;
using Astrolords.Datatypes;

namespace AstroLords.Commands {
	public class ApplyCommandException : CommandException {
		public ApplyCommandException(string message, CommandData data, Command command) : base(message, data, command) {
		}
		
		public ApplyCommandException(string message, Exception exception, CommandData data, Command command) : base(message, exception, data, command) {
		}

		public override string ToString() {
			// Stack traces and type names are left out of the text.
			return InnerException == null ? Message : InnerException.Message;
		}
	}
}
