/*
 * Exercises the client graphics engine provider through its public calls, using a real engine
 * folder and tiny PGM pictures. It covers initialization, file detail detection, previews, tile
 * previews, cancellation, version reading and the client-side checks. Results arrive through
 * events or callbacks, so the helpers Detect and Await turn them into return values with a
 * ten-second limit. Tests that set the GFF thread count to zero keep requests queued in the
 * command manager. They then read the requests back with ClearAllCommands instead of running them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using De.Lantavo.Common.Model;
using De.Lantavo.GraphicsEngine;
using De.Lantavo.GraphicsEngine.Fca.Data;
using De.Lantavo.Stubs;
using Xunit;

namespace De.Lantavo.Tests
{
    public class ProviderTests : TestFiles
    {
        /// <summary>
        /// The base class builds the provider's factory with the same argument. ClientChecks shows
        /// that a factory built with 1 makes CanDoDetectionInClient false for the same file.
        /// </summary>
        private readonly LantavoLocalFileSystemFactory _fileSystem = new LantavoLocalFileSystemFactory(5);

        /// <summary>
        /// Initialize alone does nothing without an installed engine, so the file list is written
        /// first.
        /// </summary>
        private void Start()
        {
            InstallEngine();
            Provider.Initialize();
        }

        /// <summary>
        /// Starts a detection and blocks until FileDetailsDone reports it, failing after ten
        /// seconds. The handler skips other interaction ids, since other requests to the same
        /// provider raise the same event. It returns the event's detail, which is null for a
        /// cancelled request.
        /// </summary>
        private LantavoFileDetail Detect(string path, Guid? customId = null)
        {
            var interactionId = Guid.NewGuid();
            LantavoFileDetail detail = null;
            using (var done = new ManualResetEventSlim())
            {
                Provider.FileDetailsDone += (s, e) =>
                {
                    if (e.InteractionId == interactionId)
                    {
                        detail = e.FileDetail;
                        done.Set();
                    }
                };
                Provider.CalculateFileDetails(interactionId, customId, _fileSystem.CreateFileInfo(path), false, false);
                Assert.True(done.Wait(10000));
            }
            return detail;
        }

        /// <summary>
        /// Turns a callback-style request into its bool result, failing after ten seconds.
        /// TrySetResult keeps a second call of the callback from throwing.
        /// </summary>
        private static bool Await(Action<Action<bool>> request)
        {
            var result = new TaskCompletionSource<bool>();
            request(success => result.TrySetResult(success));
            Assert.True(result.Task.Wait(10000));
            return result.Task.Result;
        }

        /// <summary>
        /// A 2 x 1 inch PDF page, for requests that are only queued.
        /// </summary>
        private static LantavoFileDetail PdfFile()
        {
            var detail = new LantavoFileDetail { OriginalFileName = "plan.pdf" };
            detail.PageDetails.Add(new LantavoPdfPageDetail { Size = new LantavoMillimeterSize(50.8, 25.4) });
            return detail;
        }

        [Fact]
        public void InitializeStartsOnlyAnInstalledEngineAndOnlyOnce()
        {
            // No engine folder exists yet, so this call leaves the provider uninitialized instead
            // of failing.
            Provider.Initialize();
            Assert.False(Provider.Initialized);
            Assert.Equal(EngineFolder, LantavoGraphicsEngineFactoryFactory.GraphicsEngineFolder);
            Start();
            Assert.True(Provider.Initialized);
            // A second Initialize on a running engine throws.
            Assert.Throws<InvalidOperationException>(() => Provider.Initialize());
        }

        [Fact]
        public void DetectionRaisesItsEventsWithTheFileInfosData()
        {
            Start();
            var path = WritePgm("page.pgm", 144, 72);
            var customId = Guid.NewGuid();
            LantavoFileDetail initialized = null;
            LantavoGraphicsEngineProviderPageDetailEventArgs page = null;
            Provider.FileDetailsInitialized += (s, e) => initialized = e.FileDetail;
            Provider.PageDetailAvailable += (s, e) => page = e;

            var detail = Detect(path, customId);

            // FileDetailsInitialized hands out the same object that FileDetailsDone later
            // finishes.
            Assert.Same(detail, initialized);
            Assert.Equal(customId, page.CustomId);
            // The 144 x 72 pixel picture is reported as 50.8 x 25.4 mm, which is 2 x 1 inch and so
            // 72 pixels per inch.
            Assert.Equal(50.8, page.PageDetail.Size.Width, 6);
            Assert.Equal(25.4, page.PageDetail.Size.Height, 6);
            // The detail's hash, name, size and time are taken from the file info of the same
            // path.
            var fileInfo = _fileSystem.CreateFileInfo(path);
            Assert.Equal(fileInfo.Fingerprint, detail.HashCode);
            Assert.Equal(fileInfo.FullPath, detail.OriginalFileName);
            Assert.Equal(fileInfo.Size, detail.FileSizeInBytes);
            Assert.Equal(fileInfo.TimeStamp, detail.FilePoolFileLastModified);
        }

        [Fact]
        public void CancelledDetectionIsDoneWithoutDetail()
        {
            // With no GFF threads, both requests stay queued, so the cancel happens before either
            // one runs.
            Settings.NumberOfGffThreads = 0;
            Start();
            var fileInfo = _fileSystem.CreateFileInfo(WritePgm("page.pgm", 4, 4));
            var done = new List<LantavoGraphicsEngineProviderFileDetailEventArgs>();
            Provider.FileDetailsDone += (s, e) => done.Add(e);
            var cancelled = Guid.NewGuid();
            // This first request is kept, to show that only the cancelled one reports.
            Provider.CalculateFileDetails(Guid.NewGuid(), null, fileInfo, false, false);
            Provider.CalculateFileDetails(cancelled, null, fileInfo, false, false);

            Provider.CancelFileDetailCalculation(new[] { cancelled });

            // The done event for the cancelled request is raised during the cancel call itself,
            // without a detail. The kept request raises nothing, since it never runs.
            var cancelledDone = Assert.Single(done);
            Assert.Equal(cancelled, cancelledDone.InteractionId);
            Assert.Null(cancelledDone.FileDetail);
        }

        [Fact]
        public void PreviewIsWrittenAtTheStandardSizeAndAFailureIsReported()
        {
            Start();
            var path = WritePgm("page.pgm", 144, 72);
            var detail = Detect(path);
            var previewPath = Path.Combine(DataDirectory, "preview.pgm");

            Assert.True(Await(callback => Provider.CreatePreview(Guid.NewGuid(), detail, 0, previewPath, LantavoStandardPreviewSize.Small, callback)));
            var preview = File.ReadAllBytes(previewPath);
            // Small gives a 400 x 300 picture, and the output header has no comment line, unlike
            // the input.
            const string header = "P5\n400 300\n255\n";
            Assert.Equal(header, System.Text.Encoding.ASCII.GetString(preview, 0, header.Length));
            Assert.Equal(header.Length + 400 * 300, preview.Length);
            // Input columns run from 50 to 193 (50 + 0 to 50 + 143), so the preview's first row
            // shows both ends of the page.
            Assert.Equal(new byte[] { 50, 193 }, new[] { preview[header.Length], preview[header.Length + 399] });

            // Overwriting the source after detection makes the next preview fail. That failure
            // must come back as false, not as an exception or a callback that never comes.
            File.WriteAllText(path, "not a picture");
            Assert.False(Await(callback => Provider.CreatePreview(Guid.NewGuid(), detail, 0, previewPath, LantavoStandardPreviewSize.Small, callback)));
        }

        [Fact]
        public void MissingPageLeavesNoCallbackForTheNextRequest()
        {
            Start();
            var detail = Detect(WritePgm("page.pgm", 8, 8));
            var previewPath = Path.Combine(DataDirectory, "preview.pgm");
            var id = Guid.NewGuid();

            // Page 1 does not exist on this one-page file. The second request reuses the
            // interaction id, which checks that the failed request's callback was dropped and that
            // the new request gets its own result.
            Assert.False(Await(callback => Provider.CreatePreview(id, detail, 1, previewPath, LantavoStandardPreviewSize.Mini, callback)));

            Assert.True(Await(callback => Provider.CreatePreview(id, detail, 0, previewPath, LantavoStandardPreviewSize.Mini, callback)));
        }

        [Fact]
        public void TilePreviewQueuesTheTileAreaAndAppliesTheAdaptiveBlackWhitePoint()
        {
            Start();
            var path = WritePgm("page.pgm", 144, 72);
            var detail = Detect(path);
            // The handler may run on other threads while the test reads, hence the concurrent
            // queue.
            var executed = new ConcurrentQueue<LantavoGffCommandParameter>();
            Engine.ExecutingCommandFinished += (s, e) => executed.Enqueue(e.Command.CommandParameter);
            var scanSetting = new LantavoQualitySetting { AdaptiveBlackWhitePoint = true };
            var jobFile = new LantavoJobFile { FilePath = path, ScanSetting = scanSetting };
            var jobPage = new LantavoJobPage { PageIndex = 0, JobFile = jobFile };
            jobPage.JobAreas.Add(new LantavoJobArea { JobPage = jobPage });
            jobFile.JobPages.Add(jobPage);
            var filter = new LantavoTilePreviewFilterContainer { ScanQualitySetting = scanSetting, JobFile = jobFile, ColorMode = LantavoColorMode.Grayscale };
            // 288 x 144 pixels on the 2 x 1 inch page make 144 dpi; the tile reaches past the right edge.
            var tiles = new[] { new LantavoGffPreviewTile(new LantavoPixelRectangle(144, 0, 200, 144)) };

            Assert.True(Await(callback => Provider.CreateTilePreview(Guid.NewGuid(), detail, 0, tiles,
                new LantavoPixelSizeWithScaling(new LantavoPixelSize(288, 144), 2), filter, callback)));

            LantavoGffCommandParameterPreviewTiles command = null;
            WaitFor(() => (command = executed.OfType<LantavoGffCommandParameterPreviewTiles>().SingleOrDefault()) != null);
            // The tile runs from x 144 to 344 and is cut at the 288-pixel edge, leaving 144 x 144.
            Assert.Equal(new long[] { 144, 144 }, new[] { command.Width, command.Height });
            var area = command.AreaOfInterest;
            // At 144 dpi, 144 pixels are 1 inch, so left, width and height are each 25.4 mm.
            Assert.Equal(new[] { 25.4, 0, 25.4, 25.4 }, new[] { area.Left, area.Top, area.Width, area.Height }.Select(x => Math.Round(x, 6)));
            // Alignment 0.5 matches the tile's left edge at half of the 288-pixel width.
            Assert.Equal("scale=2;resolution=72x72;alignment=0.5,0", command.FilterParameter);
            // The adaptive points arrive later than the callback, so they are polled. They are
            // expected to equal the picture's lowest and highest grey values, 50 and 193.
            WaitFor(() => scanSetting.WhitePoint == 193);
            Assert.Equal(50, scanSetting.BlackPoint);
        }

        [Fact]
        public void StampedPdfTilePreviewShowsTheWholePageWithStampAndPostscriptIcc()
        {
            // Zero threads keep the command queued for ClearAllCommands to inspect; the PDF has no
            // real file, so it must never run.
            Settings.NumberOfGffThreads = 0;
            Start();
            Providers.StampPresets["corner"] = "stampposition=corner";
            var filter = new LantavoTilePreviewFilterContainer
            {
                PrintQualitySetting = new LantavoPrintQualitySetting { IccSetting = "paper.icc", ColorManagementColorSpace = LantavoColorManagementColorSpace.InoHDR },
                StampSetting = new LantavoStampSetting { TextContent = "DRAFT", StampPresetName = "corner" }
            };
            var tiles = new[] { new LantavoGffPreviewTile(new LantavoPixelRectangle(0, 0, 10, 10)) };

            Provider.CreateTilePreview(Guid.NewGuid(), PdfFile(), 0, tiles, new LantavoPixelSizeWithScaling(new LantavoPixelSize(288, 144), 2), filter, success => { });

            LantavoGffCommandParameterPreviewTiles command = null;
            // Only this one command is queued, so the predicate captures it.
            Engine.ClearAllCommands(c => (command = (LantavoGffCommandParameterPreviewTiles)c.CommandParameter) != null);
            // The stamped request asks for the whole 288 x 144 page, 50.8 mm wide, instead of the
            // 10 x 10 tile.
            Assert.Equal(new long[] { 288, 144 }, new[] { command.Width, command.Height });
            Assert.Equal(50.8, command.AreaOfInterest.Width);
            // The preset's parameters are appended after the stamp text.
            Assert.Equal("scale=2;resolution=144x144;alignment=0,0;stamptext=DRAFT;stampposition=corner", command.FilterParameter);
            // The PDF gets the PostScript form, with the source profile first. Its destination
            // profile sits directly under /profiles, not under RichPaper as it does with both
            // flags set in RuleTests.
            Assert.Equal("sourceicc=sRGB_IEC61966-2-1_noBPC.icc;sourcecolorspace=Standard;destinationicc=/profiles/paper.icc;colorspace=InoHDR", command.IccParameter);
            Assert.Equal(LantavoColorManagementColorSpace.InoHDR, command.WatermarkColorSpace);
        }

        [Fact]
        public void CancelledPreviewIsRemovedFromTheQueue()
        {
            // As above, zero threads keep both previews in the queue.
            Settings.NumberOfGffThreads = 0;
            Start();
            var cancelled = Guid.NewGuid();
            Provider.CreatePreview(cancelled, PdfFile(), 0, "cancelled.pgm", LantavoStandardPreviewSize.Mini, success => { });
            Provider.CreatePreview(Guid.NewGuid(), PdfFile(), 0, "kept.pgm", LantavoStandardPreviewSize.Mini, success => { });

            Provider.CancelPreviewCreation(new[] { cancelled });

            var queued = new List<LantavoGffCommand>();
            Engine.ClearAllCommands(c => { queued.Add(c); return false; });
            // Only the preview for kept.pgm remains after the cancel.
            Assert.Equal("kept.pgm", ((LantavoGffCommandParameterPreview)Assert.Single(queued).CommandParameter).OutputFile);
        }

        [Fact]
        public void VersionIsReadAndErasedWithTheEngine()
        {
            InstallEngine("1.2");
            Provider.Initialize();
            Assert.Equal("1.2", Provider.GraphicsEngineVersion);
            var fileList = Path.Combine(EngineFolder, "GraphicsEngineFiles.xml");
            // The version is read again on each get, so the broken file list now gives an empty
            // string.
            File.WriteAllText(fileList, "<LantavoFileList><broken");
            Assert.Equal(string.Empty, Provider.GraphicsEngineVersion);

            // Erasing the version deletes the file list; erasing the engine then removes the whole
            // folder and reports true.
            Provider.EraseGraphicsEngineVersion();
            Assert.False(File.Exists(fileList));
            Assert.True(Provider.EraseGraphicsEngine());
            Assert.False(Directory.Exists(EngineFolder));
        }

        [Fact]
        public void StoppedEngineRefusesRequestsUntilStartedAgain()
        {
            Start();
            var path = WritePgm("page.pgm", 4, 4);

            // Stopping clears Initialized and makes requests throw. It keeps the installed files,
            // so Initialize works again without reinstalling.
            Provider.StopGraphicsEngine();

            Assert.False(Provider.Initialized);
            Assert.Throws<InvalidOperationException>(() => Provider.CalculateFileDetails(Guid.NewGuid(), null, _fileSystem.CreateFileInfo(path), false, false));
            Provider.Initialize();
            Assert.Single(Detect(path).PageDetails);
        }

        [Fact]
        public void ClientChecksFollowMailboxExtensionExistenceAndFileType()
        {
            var path = WritePgm("page.pgm", 4, 4);
            var dwf = Path.Combine(DataDirectory, "plan.dwf");
            File.WriteAllText(dwf, "");
            var missing = Path.Combine(DataDirectory, "missing.pgm");
            // An existing PGM passes, while a missing file and a DWF fail; the DWF exists, so its
            // type alone rejects it.
            Assert.True(Provider.CanDoDetectionInClient(_fileSystem.CreateFileInfo(path)));
            Assert.False(Provider.CanDoDetectionInClient(_fileSystem.CreateFileInfo(missing)));
            Assert.False(Provider.CanDoDetectionInClient(_fileSystem.CreateFileInfo(dwf)));
            // The same file fails through a factory built with 1 instead of 5.
            Assert.False(Provider.CanDoDetectionInClient(new LantavoLocalFileSystemFactory(1).CreateFileInfo(path)));

            // For a detail, the download path is checked, not the missing original name, and the
            // file type decides. Raster passes, while DWG fails for both detection and preview.
            var detail = new LantavoFileDetail { OriginalFileName = missing, DownloadFilePath = path, FileType = LantavoFileType.Raster };
            Assert.True(Provider.CanDoDetectionInClient(detail));
            Assert.True(Provider.CanDoPreviewInClient(detail));
            detail.FileType = LantavoFileType.Dwg;
            Assert.False(Provider.CanDoDetectionInClient(detail));
            Assert.False(Provider.CanDoPreviewInClient(detail));
        }
    }
}
