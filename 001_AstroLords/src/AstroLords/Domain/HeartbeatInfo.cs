/*
 * The server's answer to a heartbeat: the server time it carries ("servt", Unix ms).
 */
using Astrolords.Datatypes;
using AstroLords.Commands;

namespace AstroLords.Domain
{
    public sealed class HeartbeatInfo : ICommandAdapter
    {
        public long serverTime;

        public void ApplyCommandData(CommandData data)
        {
            serverTime = data.GetLong("servt", serverTime);
        }
    }
}
