// Stand-in for the server and the client's connection to it: logon state, calls that need a
// logon, and the hosted graphics engine package (a zip holding GraphicsEngineFiles.xml), which a
// download request copies to the first acceptor that takes it.
namespace De.Lantavo.Stubs
{
    using De.Lantavo.Client.Common.Controllers;
    using De.Lantavo.Common;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Xml.Serialization;
    /// <summary>
    /// Raises IsLoggedOnChanged on every LogOn and LogOff, even when the state stays the same.
    /// Execute runs a call on this object only while logged on and throws otherwise. The version is
    /// read from the package's file list and is empty without a package. A copied download
    /// overwrites an existing file only when the acceptor asks for it.
    /// </summary>
    public class LantavoServerStandIn : ILantavoCommunicationContext, ILantavoConnectionController, ILantavoService
    {
        private readonly List<ILantavoDownloadAcceptor> _downloadAcceptors = new List<ILantavoDownloadAcceptor>();
        public event EventHandler IsLoggedOnChanged;
        public bool IsLoggedOn { get; private set; }
        /// <summary>
        /// The path of the hosted package, or null.
        /// </summary>
        public string PackagePath { get; set; }
        public void LogOn()
        {
            IsLoggedOn = true;
            IsLoggedOnChanged?.Invoke(this, EventArgs.Empty);
        }
        public void LogOff()
        {
            IsLoggedOn = false;
            IsLoggedOnChanged?.Invoke(this, EventArgs.Empty);
        }
        public void Execute(Action<ILantavoService> action, string callText, string callerName)
        {
            Execute(service =>
            {
                action(service);
                return true;
            }, callText, callerName);
        }
        public T Execute<T>(Func<ILantavoService, T> function, string callText, string callerName)
        {
            if (!IsLoggedOn)
            {
                throw new InvalidOperationException(string.Format("{0} calls {1} while logged off.", callerName, callText));
            }
            return function(this);
        }
        public void RegisterDownloadAcceptor(ILantavoDownloadAcceptor downloadAcceptor)
        {
            _downloadAcceptors.Add(downloadAcceptor);
        }
        public string ServiceGetGraphicsEngineVersion()
        {
            if (string.IsNullOrEmpty(PackagePath))
            {
                return string.Empty;
            }
            using (var package = ZipFile.OpenRead(PackagePath))
            using (var fileList = package.GetEntry("GraphicsEngineFiles.xml").Open())
            {
                return ((LantavoFileList)new XmlSerializer(typeof(LantavoFileList)).Deserialize(fileList)).LantavoHeader.XmlFile.Version;
            }
        }
        public void ServiceRequestGraphicsEngineDownload(Guid customId)
        {
            if (string.IsNullOrEmpty(PackagePath))
            {
                throw new InvalidOperationException("No graphics engine package is hosted.");
            }
            var interactionId = Guid.NewGuid();
            foreach (var downloadAcceptor in _downloadAcceptors)
            {
                var downloadPath = downloadAcceptor.GetDownloadPath(interactionId, customId, LantavoInteractionCategory.GraphicsEngineDownload, null);
                if (downloadPath != null)
                {
                    File.Copy(PackagePath, downloadPath.Item1, downloadPath.Item2);
                    downloadAcceptor.InformDownloadFinished(interactionId, customId, LantavoInteractionCategory.GraphicsEngineDownload, false, downloadPath.Item1);
                    return;
                }
            }
        }
    }
}
