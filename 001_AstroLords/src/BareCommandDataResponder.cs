/*
 * Adapts the command Responder interface to plain callbacks. Result and fault both call the same
 * delegate with the response's or the exception's raw data, plus the request data given at
 * construction. The bool form reduces that data to a success flag through
 * NetworkCommandsProcessor.GetSuccess, so callers see a fault as whatever success value that data
 * gives.
 */
using System;
using AstroLords.Commands;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;

public class BareCommandDataResponder : Responder {
	public BareCommandDataResponder(NetworkCommandsProcessor.SendToServerResponseDelegate response) : this(response, null) {
	}

	public BareCommandDataResponder(NetworkCommandsProcessor.SendToServerResponseDelegate response, CommandData requestData) : base(null) {
		_response = response;
		_requestData = requestData;
	}

	/// <summary>
	/// A null callback is allowed; the wrapper then ignores the response.
	/// </summary>
	public BareCommandDataResponder(Action<bool> onResponse) : base(null) {
		_response = (responseData, requestData) => {
			if(onResponse != null) {
				onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
			}
		};
		_requestData = null;
	}

	protected override void DoInvokeResult(Response response) {
		if(_response != null) {
			_response(response.data, _requestData);
		}
	}

	protected override void DoInvokeFault(CommandException exception) {
		if(_response != null) {
			_response(exception.data, _requestData);
		}
	}

	NetworkCommandsProcessor.SendToServerResponseDelegate _response;
	CommandData _requestData;
}
