/*
 * Declares the client's access to the graphics engine: detecting file details, making page and
 * tile previews, cancelling both, and stopping or erasing the engine. Detection results come back
 * through the three events, which carry the interaction id and optional custom id of the request,
 * while each preview reports through the callback it is given.
 */
namespace De.Lantavo.GraphicsEngine
{
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Common.Model;
    using De.Lantavo.GraphicsEngine.Fca.Data;
    using System;
    using System.Collections.Generic;
    /// <summary>
    /// Detection and preview through the graphics engine.
    /// </summary>
    public interface ILantavoGraphicsEngineProvider
    {
        bool Initialized { get; }
        string GraphicsEngineVersion { get; }
        event EventHandler<LantavoGraphicsEngineProviderFileDetailEventArgs> FileDetailsInitialized;
        event EventHandler<LantavoGraphicsEngineProviderFileDetailEventArgs> FileDetailsDone;
        event EventHandler<LantavoGraphicsEngineProviderPageDetailEventArgs> PageDetailAvailable;
        void Initialize();
        /// <summary>
        /// customId is the kind of id that CancelPreviewCreation takes in its list.
        /// </summary>
        void CreatePreview(Guid customId, LantavoFileDetail fileDetail, int pageIndex, string previewPath, LantavoStandardPreviewSize standardPreviewSize, Action<bool> previewCallback);
        void CreateTilePreview(Guid customId, LantavoFileDetail fileDetail, int pageIndex, IEnumerable<LantavoGffPreviewTile> tiles, LantavoPixelSizeWithScaling previewSizeWithScaling, LantavoTilePreviewFilterContainer filterContainer, Action<bool> previewCallback);
        void CancelPreviewCreation(IEnumerable<Guid> customIds);
        /// <summary>
        /// interactionId is the kind of id that CancelFileDetailCalculation takes in its list;
        /// customId may be null.
        /// </summary>
        void CalculateFileDetails(Guid interactionId, Guid? customId, ILantavoFileInfoBasic fileInfoBasic, bool isExtended, bool detectColor);
        void CancelFileDetailCalculation(IEnumerable<Guid> interactionIds);
        bool EraseGraphicsEngine();
        void EraseGraphicsEngineVersion();
        void StopGraphicsEngine();
        bool CanDoDetectionInClient(ILantavoFileInfoBasic fileInfo);
        bool CanDoDetectionInClient(LantavoFileDetail fileDetail);
        bool CanDoPreviewInClient(LantavoFileDetail fileDetail);
    }
}
