namespace De.Lantavo.GraphicsEngine
{
    using System;
    /// <summary>
    /// The graphics engine: runs the queued commands and reports each one's end.
    /// </summary>
    public interface ILantavoGraphicsCoreCommandManager
    {
        event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandFinished;
        event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandError;
        event EventHandler<LantavoExecutingCommandEventArgs> ExecutingCommandCanceled;
        void Initialize(int numberOfGffThreads, bool killIdleGraphicsEngines, string graphicsEngineDataPath, string graphicsEngineDebugPath, bool verboseMode);
        void AddCommandFromParameter(LantavoGffCommandParameter commandParameter);
        /// <summary>
        /// Removes the queued commands that match; each raises <see cref="ExecutingCommandCanceled"/>.
        /// </summary>
        int ClearAllCommands(Func<LantavoGffCommand, bool> predicate);
        void Stop();
    }
}
