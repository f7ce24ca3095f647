/*
 * Gives the client the graphics engine provider, a download request and the server's engine
 * version, and reports property changes through INotifyPropertyChanged.
 */
namespace De.Lantavo.Client.Common
{
    using De.Lantavo.GraphicsEngine;
    using System.ComponentModel;
    public interface ILantavoGraphicsEngineController : INotifyPropertyChanged
    {
        /// <summary>
        /// The started provider, or null.
        /// </summary>
        ILantavoGraphicsEngineProvider GraphicsEngineProvider { get; }
        void RequestGraphicsEngineDownload();
        string GetServerGraphicsEngineVersion();
        bool StartGraphicsEngineProvider();
    }
}
