namespace De.Lantavo.Client.Common
{
    /// <summary>
    /// The client's settings that the graphics engine starts with.
    /// </summary>
    public interface ILantavoGraphicsEngineClientSetting
    {
        int NumberOfGffThreads { get; }
        bool GffKillIdleGraphicsEngines { get; }
        string GraphicsEngineDataPath { get; }
        string GraphicsEngineDebugPath { get; }
        bool GffVerboseMode { get; }
    }
}
