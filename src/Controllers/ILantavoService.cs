/*
 * Server calls that request a graphics engine download under a custom id and read the engine
 * version.
 */
namespace De.Lantavo.Client.Common.Controllers
{
    using System;
    /// <summary>
    /// The server's contract.
    /// </summary>
    public interface ILantavoService
    {
        void ServiceRequestGraphicsEngineDownload(Guid customId);
        string ServiceGetGraphicsEngineVersion();
    }
}
