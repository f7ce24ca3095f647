/*
 * Default declines for download acceptors: each traces the acceptor's runtime type name and the
 * category at info level, then returns null or false, which LantavoController's default overrides
 * pass back to the context.
 */
namespace De.Lantavo.Client.Common.Controllers
{
    using De.Lantavo.Common;
    using System;
    public static class LantavoDownloadAcceptorExtensions
    {
        public static Tuple<string, bool> GetDownloadPathUnhandled(this ILantavoDownloadAcceptor downloadAcceptor, LantavoInteractionCategory interactionCategory)
        {
            LantavoTracer.TraceInfo("{0} leaves the download path of {1} to others.", downloadAcceptor.GetType().Name, interactionCategory);
            return null;
        }
        public static bool InformDownloadFinishedUnhandled(this ILantavoDownloadAcceptor downloadAcceptor, LantavoInteractionCategory interactionCategory)
        {
            LantavoTracer.TraceInfo("{0} leaves the finished download of {1} to others.", downloadAcceptor.GetType().Name, interactionCategory);
            return false;
        }
    }
}
