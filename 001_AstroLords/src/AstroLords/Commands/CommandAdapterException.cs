/*
 * Exception type for command adapter failures; it only forwards a message and an optional inner
 * exception to Exception.
 */
using System;
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
	public sealed class CommandAdapterException : Exception
	{
		public CommandAdapterException(string message) : base(message)
		{
			
		}

		public CommandAdapterException(string message, Exception innerException) : base(message, innerException)
		{
			
		}
	}
}
