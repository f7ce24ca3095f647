/*
 * Carries the command whose run ended to the command manager's finished, error and canceled
 * events.
 */
namespace De.Lantavo.GraphicsEngine
{
    using System;
    public class LantavoExecutingCommandEventArgs : EventArgs
    {
        public LantavoExecutingCommandEventArgs(LantavoGffCommand command)
        {
            Command = command;
        }
        public LantavoGffCommand Command { get; }
    }
}
