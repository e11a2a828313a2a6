/*
 * Abstract base that forwards both constructors to Command, passing false as the second argument
 * when an id is given.
 */
using UnityEngine;

using AstroLords;
using AstroLords.Commands;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Commands
{
    public abstract class TimeoutCommand : Command
    {
        public TimeoutCommand()
            : base()
        {
        }

        public TimeoutCommand(int commandId)
            : base(commandId, false)
        {
        }
    }
}
