namespace De.Lantavo.Client.Common.Controllers
{
    using System;
    /// <summary>
    /// Calls the server and hands its downloads to the registered acceptors.
    /// </summary>
    public interface ILantavoCommunicationContext
    {
        void Execute(Action<ILantavoService> action, string callText, string callerName);
        T Execute<T>(Func<ILantavoService, T> function, string callText, string callerName);
        void RegisterDownloadAcceptor(ILantavoDownloadAcceptor downloadAcceptor);
    }
}
