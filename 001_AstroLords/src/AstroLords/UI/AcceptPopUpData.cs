/*
 * Immutable pair of a message and a receiver, handed to an accept pop-up, which exposes the
 * receiver through ISendMessageReceiver.
 */
using UnityEngine;

namespace AstroLords.UI
{
    public class AcceptPopUpData : ISendMessageReceiver
    {
        public readonly string message;
        private readonly GameObject _receiver;

        public GameObject receiver
        {
            get { return _receiver; }
        }

        public AcceptPopUpData(string message, GameObject receiver)
        {
            _receiver = receiver;
            this.message = message;
        }
    }
}
