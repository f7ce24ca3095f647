namespace De.Lantavo.Client.Common.Controllers
{
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using System;
    public interface ILantavoDownloadAcceptor
    {
        /// <summary>
        /// Returns the path to download to and whether it may be overwritten, or null when the download is not this acceptor's.
        /// </summary>
        Tuple<string, bool> GetDownloadPath(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, ILantavoFileInfoBasic fileInfoBasic);
        /// <summary>
        /// Returns whether the acceptor handled the finished download.
        /// </summary>
        bool InformDownloadFinished(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, bool canceled, string finalFilePath);
    }
}
