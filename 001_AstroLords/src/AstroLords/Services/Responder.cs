/*
 * Turns command results and faults into caller callbacks. Responder holds an optional result
 * handler and an optional fault handler. A fault is logged and wrapped in a ServiceException only
 * when a fault handler exists; otherwise it is dropped silently. Responder<T> accepts a handler
 * for a concrete Response subtype: HandlerAdapter wraps it in an untyped handler that casts each
 * response to T before calling it.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Services
{
	public class Responder : CommandResponder {
		protected ResponderResultHandler _resultHandler;
		
		protected ResponderFaultHandler _faultHandler;
		
		/// <summary>
		/// With only a result handler given, faults are ignored.
		/// </summary>
		public Responder(ResponderResultHandler resultHandler)
		{
			_resultHandler = resultHandler;
		}
		
		public Responder(ResponderResultHandler resultHandler, ResponderFaultHandler faultHandler)
		{
			_resultHandler = resultHandler;
			_faultHandler = faultHandler;
		}

		protected override void DoInvokeFault(AstroLords.Commands.CommandException exception)
		{
			if (_faultHandler != null)
			{
				Debug.Log(exception.Message + " " + exception);
				// The CommandException is passed into the ServiceException along with its message.
				_faultHandler.Invoke(new ServiceException(exception.Message, exception));
			}
		}
		
		protected override void DoInvokeResult(Response response)
		{
			// A null result handler turns results into a no-op.
			if (_resultHandler != null)
			{
				_resultHandler(response);
			}
		}
	}
	
	/// <summary>
	/// Handler adapter.
	/// 
	/// Used as wrapper for generic handlers
	/// </summary>
	internal class HandlerAdapter<T> where T : Response {
		public readonly ResponderResultHandler	resultHandler;
		private readonly ResponderResultHandler<T> typedResultHandler;
		
		public HandlerAdapter(ResponderResultHandler<T> resultHandler)
		{
			// The untyped delegate points at onAdaptResult, so Responder stores and calls it like
			// any other handler.
			this.resultHandler 		= new ResponderResultHandler(onAdaptResult);
			this.typedResultHandler = resultHandler;
		}
		
		
		private void onAdaptResult(Response response)
		{
			// A direct cast: a null response passes through as null, and a response of the wrong
			// type throws InvalidCastException here.
			typedResultHandler((T)response);
		}
		
	}
	
	
	public class Responder<T> : Responder where T : Response {
		/// <summary>
		/// Each constructor builds an adapter and keeps only its delegate. That delegate holds the
		/// adapter alive for as long as the responder exists.
		/// </summary>
		public Responder(ResponderResultHandler<T> resultHandler) : base(new HandlerAdapter<T>(resultHandler).resultHandler)  {}
		public Responder(ResponderResultHandler<T> resultHandler, ResponderFaultHandler faultHandler) : base(new HandlerAdapter<T>(resultHandler).resultHandler, faultHandler) {}
	}

	public delegate void ResponderResultHandler<T>(T response) where T: Response;

	public delegate void ResponderResultHandler(Response response);

	public interface IResultDataAdapter<T>
	{
		T AdaptCommandData(CommandData data);
	}
	
	public delegate void ResponderFaultHandler(ServiceException exception);
	
	public delegate void ResponderCommandResultHandler<T>(T command) where T: Command;
}
