/*
 * Carries a one-time premium type, a deuterium amount, an untyped payload and a receiver into a
 * one-time premium pop-up. Only the receiver can change after construction.
 */
using AstroLords.Domain.Premium;
using AstroLords.Premium;
using AstroLords.UI;
using UnityEngine;

namespace AstroLords.UI.Premium
{
    public class OneTimePremiumPopUpData : ISendMessageReceiver
    {
        public readonly OneTimePremiumType type;
        public readonly int deuterium;
        public readonly object data;

        public OneTimePremiumPopUpData(
            OneTimePremiumType type,
            int deuterium, GameObject receiver, object data)
        {
            this.type = type;
            this.deuterium = deuterium;
            this.receiver = receiver;
            this.data = data;
        }

        public GameObject receiver { get; set; }
    }
}
