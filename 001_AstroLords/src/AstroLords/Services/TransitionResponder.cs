/*
 * Passes extra caller data through a service round trip. TransitionResponder holds the data, and
 * on success wraps it with the response, cast to T2, in a TransitionResponse for the caller's
 * handler.
 */
using AstroLords.Commands;
using AstroLords.Services;
using AstroLords.UI;
using AstroLords.Player;
using AstroLords.Domain;
using AstroLords.Base;
using LitJson;

namespace AstroLords.Services
{
    public class TransitionResponse<T1, T2> : Response where T2 : Response
    {
        public readonly T1 transitionData;
        public readonly T2 transitionResponse;

        /// <summary>
        /// The wrapper reuses the inner response's command, so handlers that read response.command
        /// still see it.
        /// </summary>
        public TransitionResponse(T1 transitionData, T2 transitionResponse) : base(transitionResponse.command, null)
        {
            this.transitionData = transitionData;
            this.transitionResponse = transitionResponse;
        }
    }

    public class TransitionResponder<T1, T2> : UIResponder<Command> where T2 : Response
    {
        private readonly ResponderResultHandler<TransitionResponse<T1, T2>> _transitionResultHandler;
        private readonly T1 _data;

        public TransitionResponder(
            T1 data,
            ResponderResultHandler<TransitionResponse<T1, T2>> resultHandler,
            ResponderFaultHandler faultHandler = null
        ) : base(faultHandler)
        {
            // Replaces the result handler UIResponder set, so onCommandResult is not called for
            // this responder.
            _resultHandler = onResult;
            _transitionResultHandler = resultHandler;
            _data = data;
        }

        private void onResult(Response response)
        {
            _transitionResultHandler(new TransitionResponse<T1, T2>(_data, (T2)response));
        }
    }
}
