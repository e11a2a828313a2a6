/*
 * A request sent to the server that waits for its reply: when it was sent and what was sent.
 */
using System;
using Astrolords.Datatypes;

namespace Assets.Scripts.Client
{
    public class CommandContainer
    {
        public readonly DateTime SentTime;
        public readonly CommandData SentCommandData;

        public CommandContainer(DateTime sentTime, CommandData sentCommandData)
        {
            SentTime = sentTime;
            SentCommandData = sentCommandData;
        }
    }
}
