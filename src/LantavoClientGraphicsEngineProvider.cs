/*
 * Connects client requests for file previews and file-detail detection to a graphics core command
 * manager. Each request validates its input, keeps caller state in a concurrent catalog keyed by a
 * Guid, builds a command parameter carrying that Guid as its tag, and enqueues it. The manager's
 * finished, error and canceled events, plus the per-command detection callbacks, use that tag to
 * find the stored callback or detection card and report back through preview callbacks or the
 * provider's events. Initialize must succeed before any request method is used, and
 * StopGraphicsEngine clears that state again.
 */
namespace De.Lantavo.Client.Common
{
    using De.Lantavo.Common;
    using De.Lantavo.Common.Components;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Common.Model;
    using De.Lantavo.GraphicsEngine;
    using De.Lantavo.GraphicsEngine.Fca;
    using De.Lantavo.GraphicsEngine.Fca.Data;
    using Ninject;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    /// <summary>
    /// The provider holds two request catalogs: detection cards keyed by interaction id and preview
    /// callbacks keyed by custom id. Both are filled when a request is made and emptied by the
    /// command manager's event handlers.
    /// </summary>
    public class LantavoClientGraphicsEngineProvider : ILantavoGraphicsEngineProvider
    {
        /// <summary>
        /// Joined to the client data directory in Initialize to form the shared graphics engine
        /// folder that the erase and version methods also read.
        /// </summary>
        private const string _graphicsEngineSubFolderName = "GraphicsEngine";
        private readonly ILantavoFilterChainManager _filterChainManager;
        private readonly ILantavoGraphicsCoreCommandManager _graphicsCoreCommandManager;
        private readonly Client.Common.Controllers.ILantavoClientSettingController<ILantavoGraphicsEngineClientSetting> _clientSettingController;
        private readonly Client.Common.Controllers.ILantavoSettingController _settingController;
        private readonly De.Lantavo.Common.FileSystem.ILantavoFileSystemFactory _fileSystemFactory;
        private readonly ILantavoColorProfileProvider _colorProfileProvider;
        private readonly ILantavoProviders _providers;
        /// <summary>
        /// Set only when the command manager initialized without throwing
        /// InvalidOperationException, and cleared by StopGraphicsEngine; every request and cancel
        /// method checks it first.
        /// </summary>
        private bool _initialized;
        public bool Initialized
        {
            get { return _initialized; }
        }
        public string GraphicsEngineVersion
        {
            get { return GetGraphicsEngineVersion(); }
        }
        /// <summary>
        /// Keyed by the interaction id passed to CalculateFileDetails, which is also the tag of the
        /// size-detect command. A card lives from the request until the matching command finishes,
        /// fails or is canceled.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, LantavoClientGraphicsEngineProviderDetectionCard> _detectionCardCatalog = new ConcurrentDictionary<Guid, LantavoClientGraphicsEngineProviderDetectionCard>();
        /// <summary>
        /// Keyed by the custom id of a preview request, which is also the command tag.
        /// HandlePreviewDone and CancelPreviewCreation take entries out with TryRemove, so each
        /// stored callback is either invoked once or dropped. The concurrent dictionaries let
        /// request methods and event handlers touch the catalogs without extra locking.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Action<bool>> _previewCallbackCatalog = new ConcurrentDictionary<Guid, Action<bool>>();
        /// <summary>
        /// Every dependency except the color profile provider is null-checked. The constructor
        /// subscribes to the manager's finished, error and canceled events here, so results of
        /// commands enqueued later are routed back to this instance.
        /// </summary>
        [LantavoTraceEntryExit]
        [Inject]
        public LantavoClientGraphicsEngineProvider(ILantavoGraphicsCoreCommandManager graphicsCoreCommandManager,
            De.Lantavo.Common.FileSystem.ILantavoFileSystemFactory fileSystemFactory,
            Client.Common.Controllers.ILantavoClientSettingController<ILantavoGraphicsEngineClientSetting> clientSettingController,
            Client.Common.Controllers.ILantavoSettingController settingController,
            ILantavoColorProfileProvider colorProfileProvider,
            ILantavoProviders providers, ILantavoFilterChainManager filterChainManager)
        {
            if (null == graphicsCoreCommandManager)
            {
                throw new ArgumentNullException("graphicsCoreCommandManager");
            }
            if (null == clientSettingController)
            {
                throw new ArgumentNullException("clientSettingController");
            }
            if (null == fileSystemFactory)
            {
                throw new ArgumentNullException("fileSystemFactory");
            }
            if (null == settingController)
            {
                throw new ArgumentNullException("settingController");
            }
            if (null == providers)
            {
                throw new ArgumentNullException("providers");
            }
            if (filterChainManager == null) throw new ArgumentNullException("filterChainManager");

            _settingController = settingController;
            _clientSettingController = clientSettingController;
            _fileSystemFactory = fileSystemFactory;
            _colorProfileProvider = colorProfileProvider;
            _providers = providers;
            _filterChainManager = filterChainManager;

            _graphicsCoreCommandManager = graphicsCoreCommandManager;
            // These handlers are the only place where preview callbacks fire for success or
            // failure and where detection cards are removed.
            _graphicsCoreCommandManager.ExecutingCommandFinished += GraphicsCoreCommandManager_ExecutingCommandFinished;
            _graphicsCoreCommandManager.ExecutingCommandError += GraphicsCoreCommandManager_ExecutingCommandError;
            _graphicsCoreCommandManager.ExecutingCommandCanceled += GraphicsCoreCommandManager_ExecutingCommandCanceled;
        }
        /// <summary>
        /// Throws when called a second time after success. A failed manager initialization is only
        /// traced and leaves Initialized false, so the call may be repeated; other exception types
        /// propagate to the caller.
        /// </summary>
        [LantavoTraceEntryExit]
        public void Initialize()
        {
            if (Initialized)
            {
                throw new InvalidOperationException(LantavoNewToolsPortable.ExceptionFormat(De.Lantavo.Common.LantavoCommonResource.SingletonAlreadyInitialized, GetType().FullName));
            }

            // The folder is a static setting of the factory and is set before the manager is
            // initialized, so engines created during that initialization see the right location.
            LantavoGraphicsEngineFactoryFactory.GraphicsEngineFolder = Path.Combine(LantavoClientSetting.DataDirectoryPath, _graphicsEngineSubFolderName);
            LantavoTracer.TraceInfo("Graphics Engine folder was set to {0}.", LantavoGraphicsEngineFactoryFactory.GraphicsEngineFolder);

            var clientSetting = _clientSettingController.ClientSetting;
            try
            {
                _graphicsCoreCommandManager.Initialize(clientSetting.NumberOfGffThreads,
                    clientSetting.GffKillIdleGraphicsEngines,
                    clientSetting.GraphicsEngineDataPath,
                    clientSetting.GraphicsEngineDebugPath,
                    clientSetting.GffVerboseMode);
                // Only reached if the manager's Initialize returned normally, which keeps
                // Initialized false after a caught failure.
                _initialized = true;
            }
            catch (InvalidOperationException)
            {
                LantavoTracer.TraceInfo("  -> failed.");
            }

        }
        /// <summary>
        /// Queues a single preview image at a fixed pixel size for one page. The callback is
        /// answered false at once when the page index has no page; otherwise it is answered later
        /// by the finished or error handler through HandlePreviewDone.
        /// </summary>
        [LantavoTraceEntryExit]
        public void CreatePreview(Guid customId, LantavoFileDetail fileDetail, int pageIndex, string previewPath, LantavoStandardPreviewSize standardPreviewSize, Action<bool> previewCallback)
        {
            if (fileDetail == null) throw new ArgumentNullException("fileDetail");
            if (previewCallback == null) throw new ArgumentNullException("previewCallback");
            if (string.IsNullOrEmpty(previewPath)) throw new ArgumentException("Empty path", "previewPath");
            if (!Initialized)
            {
                throw new InvalidOperationException(LantavoNewToolsPortable.ExceptionFormat(De.Lantavo.Common.LantavoCommonResource.SingletonNotInitialized, GetType().FullName));
            }

            // ElementAtOrDefault returns null for a negative or too-large index instead of
            // throwing, which turns a bad page index into a false callback.
            var pageDetail = fileDetail.PageDetails.ElementAtOrDefault(pageIndex);
            if (pageDetail == null)
            {
                LantavoTracer.TraceError("Requesting preview of page {0}, but no such page in file {1}",pageIndex, fileDetail.OriginalFileName);
                previewCallback(false);
                return;
            }
            // TryAdd keeps the first callback when the id is already registered. The callback is
            // registered after the page check, so a request for a missing page is answered false
            // at once and leaves no entry in the catalog.
            _previewCallbackCatalog.TryAdd(customId, previewCallback);
            // Maps the size enum to pixels, for example Small gives 400 by 300.
            var defaultSize = DefaultPixelSize(standardPreviewSize);
            LantavoResolution resolution;
            var rasterPageDetail = pageDetail as LantavoRasterPageDetail;
            // Raster pages keep their own stored resolution. Other pages get a resolution derived
            // from their millimetre size and the requested pixel size.
            if (rasterPageDetail != null)
            {
                resolution = rasterPageDetail.Resolution;
            }
            else
            {
                var horizontalDpi = pageDetail.Size.Width.FromMillimeterToDpi(defaultSize.Width);
                var verticalDpi = pageDetail.Size.Height.FromMillimeterToDpi(defaultSize.Height);
                // The larger of the two axis resolutions is used so the whole page fits at the
                // requested size, with 72 as the lower bound. For example, derived values of 40
                // and 55 become 72, and 90 and 120 become 120.
                resolution = new LantavoResolution(Math.Max(Math.Max(horizontalDpi, verticalDpi), 72));
            }

            // The source rectangle covers the whole page in millimetres from the origin. The
            // custom id becomes the command tag that the event handlers use to find the callback.
            var paramInfo = new LantavoGffCommandParameterPreview(LantavoGffCommandPriority.Normal, fileDetail.OriginalFileName,
                fileDetail.FileType, fileDetail.ImageDataFormat, pageIndex,
                new LantavoMillimeterRectangle(0, 0, pageDetail.Size.Width, pageDetail.Size.Height), customId,
                defaultSize.Width, defaultSize.Height, previewPath, resolution);

            LantavoTracer.TraceInfo("Enqueuing preview generation for file '{1}'. [ID '{0}']",  customId, paramInfo.InputFile);

            // Returns right after enqueueing; the outcome arrives asynchronously through the
            // command manager events.
            _graphicsCoreCommandManager.AddCommandFromParameter(paramInfo);
        }
        /// <summary>
        /// Queues a preview of selected tiles of one page with print, scan, stamp and
        /// color-management filters applied. A non-positive target size throws, while a missing
        /// page is answered through the callback with false. The downloaded copy of the file is
        /// preferred over the original path when it is set.
        /// </summary>
        [LantavoTraceEntryExit]
        public void CreateTilePreview(Guid customId, LantavoFileDetail fileDetail, int pageIndex, IEnumerable<LantavoGffPreviewTile> tiles, LantavoPixelSizeWithScaling previewSizeWithScaling, LantavoTilePreviewFilterContainer filterContainer, Action<bool> previewCallback)
        {
            if (fileDetail == null) throw new ArgumentNullException("fileDetail");
            if (previewCallback == null) throw new ArgumentNullException("previewCallback");
            if (tiles == null) throw new ArgumentNullException("tiles");
            if (!Initialized)
            {
                throw new InvalidOperationException(LantavoNewToolsPortable.ExceptionFormat(De.Lantavo.Common.LantavoCommonResource.SingletonNotInitialized, GetType().FullName));
            }

            // This check runs before the callback is registered, so an invalid target size throws
            // and leaves no catalog entry.
            if (previewSizeWithScaling.TargetSize.Width <= 0 || previewSizeWithScaling.TargetSize.Height <= 0)
            {
                LantavoTracer.TraceWarning("Requesting preview with invalid target size.");
                throw new InvalidOperationException("The target size is invalid.");
            }

            // A blank or whitespace download path falls back to the original file name, which
            // matches the path choice in CanDoPreviewInClient.
            var filePath = string.IsNullOrWhiteSpace(fileDetail.DownloadFilePath) ? fileDetail.OriginalFileName : fileDetail.DownloadFilePath;

            var pageDetail = fileDetail.PageDetails.ElementAtOrDefault(pageIndex);
            if (pageDetail == null)
            {
                LantavoTracer.TraceError("Requesting preview of page {0}, but no such page in file {1}", pageIndex, filePath);
                previewCallback(false);
                return;
            }
            // TryAdd keeps the first callback if the same custom id is already pending, so a
            // second request with that id will not get its own callback.
            _previewCallbackCatalog.TryAdd(customId, previewCallback);

            // The two axes are derived separately here, unlike CreatePreview, which takes the
            // maximum. This per-axis pair is later used to convert the page size to pixels and the
            // pixel area back to millimetres.
            var horizontalDpi = pageDetail.Size.Width.FromMillimeterToDpi(previewSizeWithScaling.TargetSize.Width);
            var verticalDpi = pageDetail.Size.Height.FromMillimeterToDpi(previewSizeWithScaling.TargetSize.Height);
            var defaultPixelDpi = new LantavoResolution(horizontalDpi, verticalDpi);
            LantavoResolution resolution;
            var rasterPageDetail = pageDetail as LantavoRasterPageDetail;

            // A raster page's own resolution goes into the filter string and the command. The
            // per-axis default resolution still defines the pixel grid used for the tile bounds.
            if (rasterPageDetail != null)
            {
                resolution = rasterPageDetail.Resolution;
            }
            else
            {
                resolution = defaultPixelDpi;
            }

            // These strings start empty and stay empty unless the quality settings below fill
            // them. That way the command always receives a string for each parameter.
            var filterParameter = "";
            var iccSetting = "";
            var rasterIccSetting = "";
            // Becomes InoHDR only when the print quality setting uses that color space; otherwise
            // the watermark uses Standard.
            var colorSpaceForWatermark = LantavoColorManagementColorSpace.Standard;
            if (filterContainer.ScanQualitySetting != null && filterContainer.JobFile != null && filterContainer.ScanQualitySetting.NeedAdaptiveCalculation(filterContainer.ColorMode))
            {
                // The first area of the matching job page is used. If no job page matches,
                // jobArea is null.
                var jobPage = filterContainer.JobFile.JobPages.FirstOrDefault(x => x.PageIndex == pageIndex);
                var jobArea = jobPage?.JobAreas.FirstOrDefault();

                // Both scan and print adaptive calculations can be enqueued for one request when
                // both settings need it. Each result is applied through the dispatcher at normal
                // priority. The scan variant applies the histogram to the job file's scan setting.
                _filterChainManager.EnqueueAdaptiveBlackWhitePointCalculation(jobArea, (histogram, area) => LantavoDispatcherHelper.RunNormalPriorityAsync(() => LantavoFilterChainManager.ApplyAdaptiveBlackWhitePoint(histogram, area.JobPage.JobFile.ScanSetting, filterContainer.ColorMode)));
            }
            if (filterContainer.PrintQualitySetting != null)
            {
                if (filterContainer.JobFile != null && filterContainer.PrintQualitySetting.NeedAdaptiveCalculation(filterContainer.ColorMode))
                {
                    var jobPage = filterContainer.JobFile.JobPages.FirstOrDefault(x => x.PageIndex == pageIndex);
                    var jobArea = jobPage?.JobAreas.FirstOrDefault();

                    // The print variant applies the histogram to the area's own print quality
                    // setting instead of the job file's scan setting.
                    _filterChainManager.EnqueueAdaptiveBlackWhitePointCalculation(jobArea, (histogram, area) => LantavoDispatcherHelper.RunNormalPriorityAsync(() => LantavoFilterChainManager.ApplyAdaptiveBlackWhitePoint(histogram, area.PrintQualitySetting, filterContainer.ColorMode)));
                }
                // Both flags are fixed to false here and are passed unchanged to both ICC
                // parameter builders.
                var isDestinationRichPaper = false;
                var isPaperAvailableInRichPaperSettings = false;

                // PDF and PostScript pages get an ICC parameter that goes into the command's
                // separate ICC argument, built with a fixed sRGB source profile name.
                if (pageDetail is LantavoPdfPageDetail || pageDetail is LantavoPostscriptPageDetail)
                {
                    var sourceInput = "sRGB_IEC61966-2-1_noBPC.icc";
                    iccSetting += LantavoGraphicsEngineParameterConverter.GetIccParameterForPostscript(filterContainer.PrintQualitySetting.ColorManagementColorSpace, filterContainer.PrintQualitySetting.IccSetting,
                        isDestinationRichPaper, isPaperAvailableInRichPaperSettings, sourceInput, LantavoColorManagementColorSpace.Standard, _colorProfileProvider);
                }
                else if (rasterPageDetail == null || (rasterPageDetail.ColorMode == LantavoColorMode.Color && rasterPageDetail.BitsPerSample >= 8))
                {
                    // Reached for non-raster pages other than PDF and PostScript, and for raster
                    // pages in color mode with at least 8 bits per sample. Its result is folded
                    // into the filter string rather than the ICC argument. Other raster pages get
                    // no ICC setting.
                    rasterIccSetting = LantavoGraphicsEngineParameterConverter.GetIccParameterForRaster(filterContainer.PrintQualitySetting.ColorManagementColorSpace, filterContainer.PrintQualitySetting.IccSetting, isDestinationRichPaper, isPaperAvailableInRichPaperSettings, _colorProfileProvider);
                }
                // This check runs whether or not an ICC branch above was taken.
                if (filterContainer.PrintQualitySetting.ColorManagementColorSpace == LantavoColorManagementColorSpace.InoHDR)
                {
                    colorSpaceForWatermark = LantavoColorManagementColorSpace.InoHDR;
                }
            }
            // The page size in pixels at the per-axis default resolution. It is the reference
            // frame for tile positions, clamping and the alignment ratio.
            var width = pageDetail.Size.ToPixelSize(defaultPixelDpi).Width;
            var height = pageDetail.Size.ToPixelSize(defaultPixelDpi).Height;

            LantavoPixelRectangle previewArea;
            LantavoMillimeterRectangle previewAreaMillimeter;
            LantavoRelativeSize alignmentRatio;

            // The null-conditional operators make a null stamp setting count as no stamp here.
            if (!String.IsNullOrEmpty(filterContainer?.StampSetting?.TextContent) || !String.IsNullOrEmpty(filterContainer?.StampSetting?.ImagePath) || pageDetail is LantavoHpglPageDetail)
            {
                // if we create a stamp preview, the whole preview image has to be shown, 
                // since this stamp is a final part of the preview and we can't cut it off
                // we handle hpgl files similar because of its variable resulting sizes as well
                previewArea = new LantavoPixelRectangle(0, 0, width, height);
                previewAreaMillimeter = new LantavoMillimeterRectangle(0, 0, pageDetail.Size.Width, pageDetail.Size.Height);
                alignmentRatio = new LantavoRelativeSize(0, 0);
            }
            else
            {
                // calculate overall preview area
                long fileAreaLeft = width;
                long fileAreaTop = height;
                long fileAreaRight = 0;
                long fileAreaBottom = 0;

                // The seeds start at the far corner and at the origin, so the loop produces the
                // bounding box of all tiles. For example, tiles at (0,0,256,256) and
                // (256,0,256,256) give left 0, top 0, right 512 and bottom 256.
                foreach (LantavoGffPreviewTile gffPreviewTile in tiles)
                {
                    fileAreaLeft = Math.Min(fileAreaLeft, gffPreviewTile.Rectangle.Position.Left);
                    fileAreaTop = Math.Min(fileAreaTop, gffPreviewTile.Rectangle.Position.Top);
                    fileAreaRight = Math.Max(fileAreaRight, gffPreviewTile.Rectangle.Position.Left + gffPreviewTile.Rectangle.Size.Width);
                    fileAreaBottom = Math.Max(fileAreaBottom, gffPreviewTile.Rectangle.Position.Top + gffPreviewTile.Rectangle.Size.Height);
                }

                // Right and bottom are clamped to the page, but left and top are not. With the
                // tiles above on a 400 by 300 page, the area becomes (0, 0, 400, 256).
                previewArea = new LantavoPixelRectangle(fileAreaLeft, fileAreaTop, Math.Min(fileAreaRight, width) - fileAreaLeft, Math.Min(fileAreaBottom, height) - fileAreaTop);
                previewAreaMillimeter = previewArea.ToMillimeterRectangle(defaultPixelDpi);

                // values between -1 and 1. -1 would be totally left alignment, 0 middle, and 1 right
                // in case of one half area it is +1 if the preview is shown on the right half and -1 if the preview is shown on the left
                // the same for top/botton alignment
                var horizontalRelative = Convert.ToDouble(2 * previewArea.Position.Left + previewArea.Size.Width - width) / Convert.ToDouble(width);
                var verticalRelative = Convert.ToDouble(2 * previewArea.Position.Top + previewArea.Size.Height - height) / Convert.ToDouble(height);
                // Each ratio is the offset of the area's centre from the page centre divided by
                // half the page extent. A full-width area gives 0. On a 1000 pixel wide page, an
                // area with left 500 and width 500 gives (1000 + 500 - 1000) / 1000 = 0.5.
                alignmentRatio = new LantavoRelativeSize(horizontalRelative, verticalRelative);
            }

            // The filter string combines filter settings, the original-to-target scale, stamp
            // presets, the chosen resolution, the alignment ratio and any raster ICC setting.
            filterParameter += LantavoGffCommandParameterPreviewTiles.CreateGffString(filterContainer, previewSizeWithScaling.OriginalSizeToTargetSizeRatio, _providers.StampPresetProvider, resolution, alignmentRatio, rasterIccSetting);

            // The command's pixel size is the clamped tile area, not the target size. The custom
            // id is passed as the tag that the event handlers and CancelPreviewCreation match on.
            LantavoGffCommandParameterPreviewTiles paramInfo = new LantavoGffCommandParameterPreviewTiles(LantavoGffCommandPriority.Normal,
                                                                     filePath,
                                                                     fileDetail.FileType,
                                                                     colorSpaceForWatermark,
                                                                     fileDetail.ImageDataFormat,
                                                                     pageIndex,
                                                                     previewAreaMillimeter,
                                                                     customId,
                                                                     previewArea.Size.Width,
                                                                     previewArea.Size.Height,
                                                                     tiles,
                                                                     resolution,
                                                                     null,
                                                                     defaultPixelDpi,
                                                                     filterParameter,
                                                                     iccSetting,
                                                                     filterContainer.HpglSetting,
                                                                     filterContainer.PsSetting,
                                                                     _settingController.Setting.FileFormatSetting,
                                                                     LantavoColorMode.Color,
                                                                     pageDetail.ScanPassCache);

            LantavoTracer.TraceInfo("Starting PreviewGeneration for file '{0}'. [ID '{1}'. AOI '{2}']", paramInfo.InputFile,  customId, previewAreaMillimeter);

            _graphicsCoreCommandManager.AddCommandFromParameter(paramInfo);
        }
        /// <summary>
        /// Only ids whose callback is still in the catalog lead to queue removal. An id already
        /// finished, failed or canceled is skipped. The removed callback is not invoked, so a
        /// canceled preview never reports back.
        /// </summary>
        [LantavoTraceEntryExit]
        public void CancelPreviewCreation(IEnumerable<Guid> customIds)
        {
            if (customIds == null)
            {
                throw new ArgumentNullException("customIds");
            }
            if (!Initialized)
            {
                throw new InvalidOperationException(LantavoNewToolsPortable.ExceptionFormat(De.Lantavo.Common.LantavoCommonResource.SingletonNotInitialized, GetType().FullName));
            }

            // check for commands to be canceled now:
            // keep in mind: a customId can be queued multiple times
            // or maybe it is not queued but already in process. we have to make sure they all are removed      

            Action<bool> customIdCallback;
            // Totals the queued commands removed across all ids; a single custom id may match more
            // than one queued command.
            int deletedCommands = 0;
            foreach (Guid customId in customIds)
            {
                // this is the check if this preview already done or error and removed from dictionary:
                if (_previewCallbackCatalog.TryRemove(customId, out customIdCallback))
                {
                    // the commands will be still queued. so remove them
                    Func<LantavoGffCommand, bool> predicate = s => (s.CommandType == GraphicsEngine.LantavoGffCommandType.PreviewCreation || s.CommandType == GraphicsEngine.LantavoGffCommandType.SingleFilePreviewCreation) &&
                        (Guid)s.CommandParameter.Tag == customId;
                    // The predicate matches both preview command types whose tag equals this id
                    // and is evaluated by the manager for each queued command.
                    deletedCommands += _graphicsCoreCommandManager.ClearAllCommands(predicate);
                }
            }
            LantavoTracer.TraceInfo("Removed {0} preview request from graphics engine queue", deletedCommands);
        }
        /// <summary>
        /// Starts asynchronous detection of file and page details. The card stored here carries the
        /// ids and file info that the detection callbacks attach to each event they raise.
        /// </summary>
        [LantavoTraceEntryExit]
        public void CalculateFileDetails(Guid interactionId, Guid? customId, ILantavoFileInfoBasic fileInfoBasic, bool isExtended, bool detectColor)
        {
            if (fileInfoBasic == null) throw new ArgumentNullException("fileInfoBasic");
            if (!Initialized)
            {
                throw new InvalidOperationException(LantavoNewToolsPortable.ExceptionFormat(De.Lantavo.Common.LantavoCommonResource.SingletonNotInitialized, GetType().FullName));
            }

            // TryAdd leaves an existing card in place when the interaction id is already pending,
            // so later callbacks report the first request's custom id and file info.
            _detectionCardCatalog.TryAdd(interactionId, new LantavoClientGraphicsEngineProviderDetectionCard(interactionId, customId, fileInfoBasic));

            // The three callbacks are passed with the command and run per detection: once when the
            // file detail is initialized, once per finished page, and once when the file is
            // finished.
            var parameterInfo = new LantavoGffCommandParameterSizeDetect(LantavoGffCommandPriority.PreferredHighPriority, fileInfoBasic.FullPath, isExtended, detectColor, interactionId, GraphicsCoreInstance_SizeDetectFileInit,
                GraphicsCoreInstance_SizeDetectFileFinished, GraphicsCoreInstance_SizeDetectPageFinished);

            LantavoTracer.TraceInfo("Enqueuing file detail detection for file '{1}'. [ID '{0}']",  customId, parameterInfo.InputFile);

            _graphicsCoreCommandManager.AddCommandFromParameter(parameterInfo);
        }
        /// <summary>
        /// Removes queued commands whose tag is one of the given interaction ids, regardless of
        /// command type. Detection cards are not removed here.
        /// </summary>
        [LantavoTraceEntryExit]
        public void CancelFileDetailCalculation(IEnumerable<Guid> interactionIds)
        {
            if (interactionIds == null)
            {
                throw new ArgumentNullException("interactionIds");
            }
            if (!Initialized)
            {
                throw new InvalidOperationException(LantavoNewToolsPortable.ExceptionFormat(De.Lantavo.Common.LantavoCommonResource.SingletonNotInitialized, GetType().FullName));
            }

            // there's only one such command at a time, but anyway this is the general way.
            if (interactionIds.Any())
            {
                // The Tag type check lets commands without a Guid tag be skipped instead of
                // failing the cast. Contains enumerates interactionIds once per queued command.
                var deletedCommands = _graphicsCoreCommandManager.ClearAllCommands(s => s?.CommandParameter?.Tag is Guid && interactionIds.Contains((Guid)s.CommandParameter.Tag));

                LantavoTracer.TraceInfo("Removed {0} out of {1} file size detections from command manager queue", deletedCommands, interactionIds.Count());
            }
        }
        /// <summary>
        /// Returns true when the folder was deleted or did not exist. It returns false only when
        /// deletion raised an IO or access exception, and any other exception propagates.
        /// </summary>
        [LantavoTraceEntryExit]
        public bool EraseGraphicsEngine()
        {
            LantavoTracer.TraceInfo("Deleting graphics engine.");
            var graphicsEngineDirectory = LantavoGraphicsEngineFactoryFactory.GraphicsEngineFolder;
            var success = false;
            // A missing folder counts as already erased, so callers treat it as success.
            if (Directory.Exists(graphicsEngineDirectory))
            {
                try
                {
                    Directory.Delete(graphicsEngineDirectory, true);
                    success = true;
                    LantavoTracer.TraceInfo("Graphics engine successfully deleted.");
                }
                catch (IOException ex)
                {
                    LantavoTracer.TraceException(ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    LantavoTracer.TraceException(ex);
                }
            }
            else
            {
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Deletes only the file list that GetGraphicsEngineVersion reads, so GraphicsEngineVersion
        /// returns an empty string afterwards. File.Delete does not throw when the file is absent,
        /// and IO and access errors are only traced.
        /// </summary>
        public void EraseGraphicsEngineVersion()
        {
            try
            {
                var graphicsEngineFileList = Path.Combine(LantavoGraphicsEngineFactoryFactory.GraphicsEngineFolder, "GraphicsEngineFiles.xml");
                LantavoTracer.TraceInfo("Deleting graphics engine version info {0}.", graphicsEngineFileList);
                File.Delete(graphicsEngineFileList);
                LantavoTracer.TraceInfo("Graphics engine version info deleted.");
            }
            catch (IOException ex)
            {
                LantavoTracer.TraceException(ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }
        /// <summary>
        /// Clearing the flag before stopping the manager makes every later request or cancel call
        /// throw until Initialize succeeds again.
        /// </summary>
        [LantavoTraceEntryExit]
        public void StopGraphicsEngine()
        {
            LantavoTracer.TraceInfo("Stopping graphics engine.");
            _initialized = false;
            _graphicsCoreCommandManager.Stop();
        }
        /// <summary>
        /// Returns true only for files whose MailboxId is 5, whose display name does not end in
        /// .DWF or .DWFX, and which either exist on disk or do not expose an existence state.
        /// </summary>
        public bool CanDoDetectionInClient(ILantavoFileInfoBasic fileInfo)
        {
            if (fileInfo == null)
            {
                throw new ArgumentNullException("fileInfo");
            }

            bool canDoDetection = false;
            // Pull file only executes DWG detect operation if file is available, which must be the case after pull file
            if (fileInfo.MailboxId == 5)  // 5 is the aid of LantavoAidList.AidPulled
            {
                // Otherwise, the graphics engine crashes
                string fileExtensionUpperInvariant = Path.GetExtension(fileInfo.DisplayName).ToUpperInvariant();
                // ToUpperInvariant makes the extension check case-insensitive, so "plan.dwfx" is
                // rejected as well.
                if (fileExtensionUpperInvariant == ".DWF" || fileExtensionUpperInvariant == ".DWFX")
                {
                    canDoDetection = false;
                }
                else
                {
                    // Only the richer file info type carries an Exists state. A basic info without
                    // it is accepted as detectable.
                    var fileInfoState = fileInfo as ILantavoFileInfo;
                    if (fileInfoState != null)
                    {
                        canDoDetection = fileInfoState.Exists;
                    }
                    else
                    {
                        canDoDetection = true;
                    }
                }
            }

            return canDoDetection;
        }

        /// <inheritdoc />
        public bool CanDoDetectionInClient(LantavoFileDetail fileDetail)
        {
            if (fileDetail == null)
            {
                throw new ArgumentNullException("fileDetail");
            }

            // DWG files are rejected before any file info is created. For other types, the
            // downloaded copy is preferred, wrapped through the file system factory, and checked
            // by the overload above.
            bool canDoDetection = fileDetail.FileType != LantavoFileType.Dwg;
            if (canDoDetection)
            {
                var file = string.IsNullOrWhiteSpace(fileDetail.DownloadFilePath) ? fileDetail.OriginalFileName : fileDetail.DownloadFilePath;
                var fileInfo = _fileSystemFactory.CreateFileInfo(file);
                canDoDetection = CanDoDetectionInClient(fileInfo);
            }

            return canDoDetection;
        }
        /// <summary>
        /// Checks the chosen path directly through System.IO rather than the file system factory,
        /// and rejects DWG regardless of whether the file exists.
        /// </summary>
        public bool CanDoPreviewInClient(LantavoFileDetail fileDetail)
        {
            if (fileDetail == null)
            {
                throw new ArgumentNullException("fileDetail");
            }

            return System.IO.File.Exists(string.IsNullOrWhiteSpace(fileDetail.DownloadFilePath) ? fileDetail.OriginalFileName : fileDetail.DownloadFilePath) && fileDetail.FileType != LantavoFileType.Dwg;
        }
        /// <summary>
        /// Raised from the size-detect init callback once the file detail has been filled from the
        /// stored card.
        /// </summary>
        public event EventHandler<LantavoGraphicsEngineProviderFileDetailEventArgs> FileDetailsInitialized;
        private void OnFileDetailsInitialized(LantavoGraphicsEngineProviderFileDetailEventArgs e)
        {
            FileDetailsInitialized.Raise(this, e);
        }
        /// <summary>
        /// Raised with the finished file detail, or with a null detail when a detection command is
        /// canceled and its card is still present.
        /// </summary>
        public event EventHandler<LantavoGraphicsEngineProviderFileDetailEventArgs> FileDetailsDone;
        private void OnFileDetailsDone(LantavoGraphicsEngineProviderFileDetailEventArgs e)
        {
            FileDetailsDone.Raise(this, e);
        }
        /// <summary>
        /// Raised once for each detected page, carrying the page index within the file's page
        /// details.
        /// </summary>
        public event EventHandler<LantavoGraphicsEngineProviderPageDetailEventArgs> PageDetailAvailable;
        private void OnPageDetailAvailable(LantavoGraphicsEngineProviderPageDetailEventArgs e)
        {
            PageDetailAvailable.Raise(this, e);
        }

        /// <summary>
        /// Routes a completed command by parameter type: detection removes its card, and either
        /// preview type reports success to its callback. Any exception is traced, so a failing
        /// callback never reaches the command manager.
        /// </summary>
        [LantavoTraceEntryExit]
        private void GraphicsCoreCommandManager_ExecutingCommandFinished(object sender, LantavoExecutingCommandEventArgs eventArgs)
        {
            try
            {
                if (eventArgs?.Command?.CommandParameter == null)
                {
                    LantavoTracer.TraceThisCannotHappen("There's an result that cannot be forwarded. Can this happen?");
                    return;
                }

                // A detection card is only removed here, while FileDetailsDone comes from the
                // file-finished callback. That callback must run while the card is still in the
                // catalog to pick up the ids.
                var detectionCommandParameter = eventArgs.Command.CommandParameter as LantavoGffCommandParameterSizeDetect;
                if (detectionCommandParameter != null)
                {
                    RemoveDetectionCard((Guid)detectionCommandParameter.Tag);
                }
                else
                {
                    var previewCommandParameter = eventArgs.Command.CommandParameter as LantavoGffCommandParameterPreview;
                    if (previewCommandParameter != null)
                    {
                        HandlePreviewDone((Guid)previewCommandParameter.Tag, true);
                    }
                    else
                    {
                        var previewTilesCommandParameter = eventArgs.Command.CommandParameter as LantavoGffCommandParameterPreviewTiles;
                        if (previewTilesCommandParameter != null)
                        {
                            HandlePreviewDone((Guid)previewTilesCommandParameter.Tag, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// Handles failed commands the same way as the finished handler, but previews report false.
        /// A failed detection raises no event.
        /// </summary>
        [LantavoTraceEntryExit]
        private void GraphicsCoreCommandManager_ExecutingCommandError(object sender, LantavoExecutingCommandEventArgs eventArgs)
        {
            try
            {
                if (eventArgs?.Command?.CommandParameter == null)
                {
                    LantavoTracer.TraceThisCannotHappen("There's an error that cannot be forwarded. Can this happen?");
                    return;
                }

                var detectionCommandParameter = eventArgs.Command.CommandParameter as LantavoGffCommandParameterSizeDetect;
                if (detectionCommandParameter != null)
                {
                    RemoveDetectionCard((Guid)detectionCommandParameter.Tag);
                }
                else
                {
                    var previewCommandParameter = eventArgs.Command.CommandParameter as LantavoGffCommandParameterPreview;
                    if (previewCommandParameter != null)
                    {
                        HandlePreviewDone((Guid)previewCommandParameter.Tag, false);
                    }
                    else
                    {
                        var previewTilesCommandParameter = eventArgs.Command.CommandParameter as LantavoGffCommandParameterPreviewTiles;
                        if (previewTilesCommandParameter != null)
                        {
                            HandlePreviewDone((Guid)previewTilesCommandParameter.Tag, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// Handles only canceled detection commands, which end with FileDetailsDone carrying a null
        /// detail. Canceled previews need nothing here because CancelPreviewCreation has already
        /// dropped their callbacks.
        /// </summary>
        [LantavoTraceEntryExit]
        private void GraphicsCoreCommandManager_ExecutingCommandCanceled(object sender, LantavoExecutingCommandEventArgs eventArgs)
        {
            try
            {
                if (eventArgs?.Command?.CommandParameter == null)
                {
                    LantavoTracer.TraceThisCannotHappen("There's an error that cannot be forwarded. Can this happen?");
                    return;
                }

                var detectionCommandParameter = eventArgs.Command.CommandParameter as LantavoGffCommandParameterSizeDetect;
                if (detectionCommandParameter != null)
                {
                    // Removing the card here means a second cancel event for the same tag only
                    // logs a warning.
                    var detectionCard = RemoveDetectionCard((Guid)detectionCommandParameter.Tag);
                    if (detectionCard != null)
                    {
                        OnFileDetailsDone(new LantavoGraphicsEngineProviderFileDetailEventArgs(null, detectionCard.InteractionId, detectionCard.CustomId));
                    }
                    else
                    {
                        LantavoTracer.TraceWarning("No detection card found for {0}", detectionCommandParameter.Tag);
                    }
                }
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// Attaches the request's interaction id and custom id to each page result. The card is
        /// only read, so later callbacks for the same interaction still find it.
        /// </summary>
        [LantavoTraceEntryExit]
        private void GraphicsCoreInstance_SizeDetectPageFinished(object sender, LantavoPageDetailDetectEventArgs eventArgs)
        {
            try
            {
                if (eventArgs?.PageDetail == null || !(eventArgs.Tag is Guid))
                {
                    LantavoTracer.TraceError("invalid {0}", typeof(LantavoPageDetailDetectEventArgs).Name);
                    return;
                }

                var detectionCard = GetDetectionCard((Guid)eventArgs.Tag);

                OnPageDetailAvailable(new LantavoGraphicsEngineProviderPageDetailEventArgs(eventArgs.PageDetail, eventArgs.IndexWithinPageDetails, detectionCard.InteractionId, detectionCard.CustomId));
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// Fills the new file detail from the card's file info before publishing it, so subscribers
        /// see the requested path, fingerprint, size and timestamp.
        /// </summary>
        [LantavoTraceEntryExit]
        private void GraphicsCoreInstance_SizeDetectFileInit(object sender, LantavoFileDetailDetectEventArgs eventArgs)
        {
            try
            {
                if (eventArgs?.FileDetail == null || !(eventArgs.Tag is Guid))
                {
                    LantavoTracer.TraceError("invalid {0}", typeof(LantavoFileDetailDetectEventArgs).Name);
                    return;
                }

                var detectionCard = GetDetectionCard((Guid)eventArgs.Tag);
                detectionCard.AdjustFileDetailData(eventArgs.FileDetail);
                OnFileDetailsInitialized(new LantavoGraphicsEngineProviderFileDetailEventArgs(eventArgs.FileDetail, detectionCard.InteractionId, detectionCard.CustomId));
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// An empty page list is only traced as a warning; FileDetailsDone is still raised with
        /// that detail.
        /// </summary>
        [LantavoTraceEntryExit]
        private void GraphicsCoreInstance_SizeDetectFileFinished(object sender, LantavoFileDetailDetectEventArgs eventArgs)
        {
            try
            {                
                if (eventArgs?.FileDetail == null || !(eventArgs.Tag is Guid))
                {
                    LantavoTracer.TraceError("invalid {0}", typeof(LantavoFileDetailDetectEventArgs).Name);
                    return;
                }

                if (!eventArgs.FileDetail.PageDetails.Any())
                {
                    LantavoTracer.TraceWarning("No Page details found!");
                }

                var detectionCard = GetDetectionCard((Guid)eventArgs.Tag);

                // Applied again on completion because this callback carries its own file detail
                // instance.
                detectionCard.AdjustFileDetailData(eventArgs.FileDetail);

                OnFileDetailsDone(new LantavoGraphicsEngineProviderFileDetailEventArgs(eventArgs.FileDetail, detectionCard.InteractionId, detectionCard.CustomId));
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// TryRemove guarantees that each stored callback runs at most once, even if finished and
        /// error events both arrive for the same id. An unknown id does nothing.
        /// </summary>
        private void HandlePreviewDone(Guid guid, bool success)
        {
            Action<bool> callback;
            _previewCallbackCatalog.TryRemove(guid, out callback);
            if (callback != null)
            {
                callback(success);
            }
        }
        /// <summary>
        /// Holds what a detection request needs to report back: the caller's interaction id, the
        /// optional custom id, and the file info used to overwrite engine-reported fields.
        /// </summary>
        private sealed class LantavoClientGraphicsEngineProviderDetectionCard
        {
            public ILantavoFileInfoBasic FileInfo { get; private set; }
            public Guid InteractionId { get; private set; }
            public Guid? CustomId { get; private set; }

            public LantavoClientGraphicsEngineProviderDetectionCard(Guid interactionId, Guid? customId, ILantavoFileInfoBasic fileInfoBasic)
            {
                InteractionId = interactionId;
                CustomId = customId;
                FileInfo = fileInfoBasic;
            }

            /// <summary>
            /// Overwrites the detail's hash, original name, size and last-modified time with values
            /// from the requesting file info. A null full path keeps the existing name, or uses an
            /// empty string when that name is null too.
            /// </summary>
            public void AdjustFileDetailData(LantavoFileDetail fileDetail)
            {
                if (fileDetail == null) throw new ArgumentNullException("fileDetail");

                fileDetail.HashCode = FileInfo.Fingerprint;
                if (FileInfo.FullPath != null)
                {
                    fileDetail.OriginalFileName = FileInfo.FullPath;
                }
                else
                {
                    LantavoTracer.TraceWarning("'FileInfo.FullPath' is null. Does not get applied to 'fileDetail.OriginalFileName'.");
                    if (fileDetail.OriginalFileName == null)
                    {
                        fileDetail.OriginalFileName = string.Empty;
                        LantavoTracer.TraceWarning("'fileDetail.OriginalFileName' is null. Set to String.Empty now.");
                    }

                }
                fileDetail.FileSizeInBytes = FileInfo.Size;
                // A missing timestamp falls back to the local current time rather than leaving the
                // default value.
                if (FileInfo.TimeStamp != null)
                {
                    fileDetail.FilePoolFileLastModified = FileInfo.TimeStamp.Value;
                }
                else
                {
                    fileDetail.FilePoolFileLastModified = DateTime.Now;
                }
            }
        }
        /// <summary>
        /// Returns null when no card is stored for the id. The detection callbacks then fail on
        /// member access, and their catch blocks trace the exception.
        /// </summary>
        private LantavoClientGraphicsEngineProviderDetectionCard GetDetectionCard(Guid interactionId)
        {
            LantavoClientGraphicsEngineProviderDetectionCard card;
            _detectionCardCatalog.TryGetValue(interactionId, out card);
            return card;
        }

        /// <summary>
        /// Returns the removed card, or null when none was stored, which the canceled handler uses
        /// to decide whether to raise FileDetailsDone.
        /// </summary>
        private LantavoClientGraphicsEngineProviderDetectionCard RemoveDetectionCard(Guid interactionId)
        {
            LantavoClientGraphicsEngineProviderDetectionCard card;
            _detectionCardCatalog.TryRemove(interactionId, out card);
            return card;
        }
        /// <summary>
        /// Mini, Small and Large are all 4:3 pixel sizes; any other value gives null.
        /// </summary>
        private static LantavoPixelSize DefaultPixelSize(LantavoStandardPreviewSize standardPreviewSize)
        {
            switch (standardPreviewSize)
            {
                case LantavoStandardPreviewSize.Mini:
                    return new LantavoPixelSize(128, 96);
                case LantavoStandardPreviewSize.Small:
                    return new LantavoPixelSize(400, 300);
                case LantavoStandardPreviewSize.Large:
                    return new LantavoPixelSize(1024, 768);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads the version from the header of the file list in the engine folder on every call. A
        /// missing file gives an empty string, and only a SerializationException is caught and
        /// mapped to an empty string.
        /// </summary>
        private static string GetGraphicsEngineVersion()
        {
            string version = string.Empty;
            try
            {
                string fileListPath = Path.Combine(LantavoGraphicsEngineFactoryFactory.GraphicsEngineFolder, "GraphicsEngineFiles.xml");
                if (!File.Exists(fileListPath))
                {
                    LantavoTracer.TraceWarning("Graphics engine version file not found");
                }
                else
                {
                    var fileList = LantavoXmlManager.XmlToEntity<LantavoFileList>(fileListPath, new System.Xml.Serialization.XmlSerializer(typeof(LantavoFileList)));
                    version = fileList.LantavoHeader.XmlFile.Version;
                }
            }
            catch (System.Runtime.Serialization.SerializationException ex)
            {
                LantavoTracer.TraceException(ex);
                version = string.Empty;
            }
            return version;
        }
    }
}
