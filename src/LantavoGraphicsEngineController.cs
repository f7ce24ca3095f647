/*
 * Keeps a local graphics engine in step with the one hosted on the server and publishes it to
 * listeners. The execution helper set up in the constructor runs a background worker. When the
 * user is logged on, the worker compares the local and server versions, stops and erases an
 * outdated local engine, and asks the server to send a package tagged with this instance's
 * _customId. For that download, GetDownloadPath chooses a temporary zip path and stores it.
 * InformDownloadFinished then unpacks that zip into the engine folder, starts the provider and
 * deletes the zip. GraphicsEngineProvider stays null until the injected provider reports itself
 * initialized.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

using De.Lantavo.Client.Common.Controllers;
using De.Lantavo.Common;
using De.Lantavo.GraphicsEngine;

namespace De.Lantavo.Client.Common
{
    /// <summary>
    /// Only interactions of the GraphicsEngineDownload category are handled here; the two download
    /// overrides pass every other category to their Unhandled counterparts.
    /// </summary>
    public class LantavoGraphicsEngineController
        : LantavoController, ILantavoGraphicsEngineController
    {
        /// <summary>
        /// Name of the property publishing the <see cref="GraphicsEngineProvider"/>.
        /// </summary>
        public static readonly string GraphicsEngineProviderPropertyName = LantavoNewToolsPortable.GetMemberName((LantavoGraphicsEngineController x) => x.GraphicsEngineProvider);

        /// <summary>
        /// Specifies how many times the execution helper tries to erase the graphics engine from the disk.
        /// </summary>
        private const int _maxEraseRetry = 10;

        /// <summary>
        /// The graphics engine provider injected via constructor
        /// </summary>
        private ILantavoGraphicsEngineProvider _injectedGraphicsEngineProvider = null;



        /// <summary>
        /// Prevent from multiple simultaneous graphics engine (package) downloads.
        /// </summary>
        private readonly LantavoTaskExecutionHelper _executorRequestGraphicsEngineDownload;

        /// <summary>
        /// A random id created once per instance in the constructor. It is sent with each download
        /// request, and a finished download is installed only when its customId equals this value.
        /// </summary>
        private Guid _customId = Guid.Empty;

        /// <summary>
        /// Written by GetDownloadPath and read by InformDownloadFinished. It is used there as the
        /// fallback when finalFilePath is null and as the file deleted after an install attempt, so
        /// GetDownloadPath must run first for that cleanup to find anything.
        /// </summary>
        private string _downloadedGraphicsEnginePackagePath = String.Empty;

        /// <summary>
        /// Gets the <see cref="GraphicsEngineProvider"/>.
        /// </summary>
        public ILantavoGraphicsEngineProvider GraphicsEngineProvider
        {
            get
            {
                return _graphicsEngineProvider;
            }
            private set
            {
                // Compares by reference, so assigning the provider that is already set raises no
                // PropertyChanged event. Setting null after a provider raises one, and listeners
                // see the provider disappear.
                if (!ReferenceEquals(_graphicsEngineProvider, value))
                {
                    _graphicsEngineProvider = value;
                    OnPropertyChanged(GraphicsEngineProviderPropertyName);
                }
            }
        }

        /// <summary>
        /// The private backer for the graphics engine provider.
        /// </summary>
        private ILantavoGraphicsEngineProvider _graphicsEngineProvider;


        /// <summary>
        /// Creates a new instance of the <see cref="LantavoGraphicsEngineController"/>.
        /// </summary>
        /// <param name="communicationContext">The communication context to communicate with LANTAVO Server.</param>
        /// <param name="changesManager">The class managing deferrals of change actions.</param>
        /// <param name="connectionController">The connection controller to monitore logon state.</param>
        /// <param name="graphicsEngineProvider">The injected graphics engine provider.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="graphicsEngineProvider"/> is null.
        /// </exception>
        [LantavoTraceEntryExit]
        public LantavoGraphicsEngineController(ILantavoCommunicationContext communicationContext, ILantavoChangesManager changesManager, ILantavoConnectionController connectionController, ILantavoGraphicsEngineProvider graphicsEngineProvider)
            : base(communicationContext, changesManager, connectionController)
        {
            // The injected provider is required because every later step (initialize, stop, erase,
            // version erase) calls it without a null check.
            if (graphicsEngineProvider == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => graphicsEngineProvider));
            }
            _injectedGraphicsEngineProvider = graphicsEngineProvider;
            // A new id per instance means callbacks carrying an id from another instance or
            // request source fall through without installing anything.
            _customId = Guid.NewGuid();

            // The helper runs RequestGraphicsEngineDownloadViaExecutionHelperAsync as its worker,
            // so the version check, erase and download request all happen there rather than on the
            // caller's thread.
            _executorRequestGraphicsEngineDownload = new LantavoTaskExecutionHelper("GraphicsEngineController-RequestGraphicsEngineDownload")
                                                                                    .SetWorker(RequestGraphicsEngineDownloadViaExecutionHelperAsync);
            FinalizeConstructor(null, null, _executorRequestGraphicsEngineDownload);
        }

        /// <summary>
        /// Requests the graphics engine (package) to be downloaded (if available) from the LANTAVO-Server.
        /// </summary>
        [LantavoTraceEntryExit]
        public void RequestGraphicsEngineDownload()
        {
            LantavoTracer.TraceInfo("Requesting new graphics engine from server.");
            // A failed request is traced and swallowed. Callers get no signal, and no retry is
            // made here.
            try
            {
                // _customId travels with the request so that the later download callbacks can be
                // matched to this controller.
                CommunicationContext.Execute(service => service.ServiceRequestGraphicsEngineDownload(_customId),
                                             "service.ServiceRequestGraphicsEngineDownload(_customId)", "RequestGraphicsEngineDownload");
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceExceptionMessageAndType(ex);
            }
        }

        /// <summary>
        /// Returns the graphics engine version hosted on LANTAVO-Server.
        /// </summary>
        /// <returns>string.Empty if there was an exception, otherwise the version string.</returns>
        [LantavoTraceEntryExit]
        public string GetServerGraphicsEngineVersion()
        {
            // Any exception from the service call ends in String.Empty. The worker reads an empty
            // value as "server gave no version" and keeps the local engine.
            try
            {
                return CommunicationContext.Execute(service => service.ServiceGetGraphicsEngineVersion(),
                                                    "service.ServiceGetGraphicsEngineVersion()", "GetServerGraphicsEngineVersion");
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceExceptionMessageAndType(ex);
            }
            return String.Empty;
        }



        /// <summary>
        /// Returns true only when the zip was extracted into the engine folder without an
        /// exception. A true result does not mean the provider then initialized.
        /// </summary>
        public override bool InformDownloadFinished
            (Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, bool canceled, string finalFilePath)
        {
            if (interactionCategory != LantavoInteractionCategory.GraphicsEngineDownload)
            {
                return this.InformDownloadFinishedUnhandled(interactionCategory);
            }

            bool graphicsEngineInstalled = false;
            // A null finalFilePath falls back to the path chosen in GetDownloadPath. If that was
            // never called, the path is String.Empty and extraction fails into the catch chain.
            finalFilePath = finalFilePath ?? _downloadedGraphicsEnginePackagePath;
            // A canceled download, a missing customId or a foreign customId skips unpacking, start
            // and package cleanup alike, and the method returns false.
            if (customId.HasValue && customId.Value == _customId && !canceled)
            {
                LantavoTracer.TraceInfo("Download of graphics engine complete.");
                var dirExists = Directory.Exists(LantavoGraphicsEngineFactoryFactory.GraphicsEngineFolder);
                // Directory.GetFiles looks only at the top level, so a folder holding just
                // subfolders still counts as empty. A non-empty folder blocks extraction, which
                // leaves graphicsEngineInstalled false and leads to the version being erased
                // below.
                if (dirExists && Directory.GetFiles(LantavoGraphicsEngineFactoryFactory.GraphicsEngineFolder).Any())
                {
                    LantavoTracer.TraceWarning("Skipping to unpack graphics engine. Target folder not empty.");
                }
                else
                {
                    try
                    {
                        LantavoTracer.TraceInfo("Unpacking graphics engine.");
                        // ExtractToDirectory creates the target folder if it is missing and throws
                        // if an entry would overwrite an existing file.
                        ZipFile.ExtractToDirectory(finalFilePath, LantavoGraphicsEngineFactoryFactory.GraphicsEngineFolder);
                        graphicsEngineInstalled = true;
                    }
                    // Exception list from http://msdn.microsoft.com/en-us/library/system.io.compression.zipfile.extracttodirectory.aspx
                    catch (InvalidDataException ex)
                    {
                        // Every catch branch traces the same message, and the final catch of
                        // Exception means no extraction error leaves this method. Each failure
                        // simply leaves graphicsEngineInstalled false.
                        LantavoTracer.TraceError("File {0} could not be unpacked with exception {1}.", finalFilePath, ex.MessageAndType());
                    }
                    catch (ArgumentNullException ex)
                    {
                        LantavoTracer.TraceError("File {0} could not be unpacked with exception {1}.", finalFilePath, ex.MessageAndType());
                    }
                    catch (ArgumentException ex)
                    {
                        LantavoTracer.TraceError("File {0} could not be unpacked with exception {1}.", finalFilePath, ex.MessageAndType());
                    }
                    catch (PathTooLongException ex)
                    {
                        LantavoTracer.TraceError("File {0} could not be unpacked with exception {1}.", finalFilePath, ex.MessageAndType());
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                        LantavoTracer.TraceError("File {0} could not be unpacked with exception {1}.", finalFilePath, ex.MessageAndType());
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        LantavoTracer.TraceError("File {0} could not be unpacked with exception {1}.", finalFilePath, ex.MessageAndType());
                    }
                    catch (NotSupportedException ex)
                    {
                        LantavoTracer.TraceError("File {0} could not be unpacked with exception {1}.", finalFilePath, ex.MessageAndType());
                    }
                    catch (FileNotFoundException ex)
                    {
                        LantavoTracer.TraceError("File {0} could not be unpacked with exception {1}.", finalFilePath, ex.MessageAndType());
                    }
                    catch (IOException ex)
                    {
                        LantavoTracer.TraceError("File {0} could not be unpacked with exception {1}.", finalFilePath, ex.MessageAndType());
                    }
                    catch (Exception ex)
                    {
                        LantavoTracer.TraceError("File {0} could not be unpacked with exception {1}.", finalFilePath, ex.MessageAndType());
                    }
                }

                if (graphicsEngineInstalled)
                {
                    LantavoTracer.TraceInfo("Install of local graphics engine complete.");
                    // The boolean result is ignored. If the provider fails to initialize,
                    // GraphicsEngineProvider stays null while this method still returns true.
                    StartGraphicsEngineProvider();
                }
                else
                {
                    LantavoTracer.TraceWarning("Install of local graphics engine failed.");
                    _injectedGraphicsEngineProvider.EraseGraphicsEngineVersion(); //erase graphics engine version to forceatempt on next startup.
                }

                // post cleanup
                if (File.Exists(_downloadedGraphicsEnginePackagePath))
                {
                    try
                    {
                        LantavoTracer.TraceInfo("Deleting downloaded graphics engine package.");
                        File.Delete(_downloadedGraphicsEnginePackagePath);
                    }
                    catch (ArgumentNullException ex)
                    {
                        // As with extraction, every delete failure is only traced. The method's
                        // result still reflects the install alone.
                        LantavoTracer.TraceError("Failed to delete downloaded graphics engine package. {0}", ex.MessageAndType());
                    }
                    catch (ArgumentException ex)
                    {
                        LantavoTracer.TraceError("Failed to delete downloaded graphics engine package. {0}", ex.MessageAndType());
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                        LantavoTracer.TraceError("Failed to delete downloaded graphics engine package. {0}", ex.MessageAndType());
                    }
                    catch (PathTooLongException ex)
                    {
                        LantavoTracer.TraceError("Failed to delete downloaded graphics engine package. {0}", ex.MessageAndType());
                    }
                    catch (IOException ex)
                    {
                        LantavoTracer.TraceError("Failed to delete downloaded graphics engine package. {0}", ex.MessageAndType());
                    }
                    catch (NotSupportedException ex)
                    {
                        LantavoTracer.TraceError("Failed to delete downloaded graphics engine package. {0}", ex.MessageAndType());
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        LantavoTracer.TraceError("Failed to delete downloaded graphics engine package. {0}", ex.MessageAndType());
                    }
                    catch (Exception ex)
                    {
                        LantavoTracer.TraceError("Failed to delete downloaded graphics engine package. {0}", ex.MessageAndType());
                    }
                }
            }
            return graphicsEngineInstalled;
        }

        /// <summary>
        /// Informs the acceptor the specified interaction id and its kind and the proposed file information about the file about to be downloaded.
        /// </summary>
        /// <param name="interactionId">The unique id of the interaction.</param>
        /// <param name="customId">An optional additional interaction in case the interaction are not one per per download due to reasons.</param>
        /// <param name="interactionCategory">Tells the acceptor the kind of interaction.</param>
        /// <param name="fileInfoBasic">The proposed connection is not null if there is a spcific file name and/or folder requested.</param>
        /// <returns>The final download path has been tests using this acceptor.</returns>
        public override Tuple<string, bool> GetDownloadPath(Guid interactionId, Guid? customId,
                                                            LantavoInteractionCategory interactionCategory, De.Lantavo.Common.FileSystem.ILantavoFileInfoBasic fileInfoBasic)
        {
            if (interactionCategory != LantavoInteractionCategory.GraphicsEngineDownload)
            {
                // Returns whatever the base handler gives for categories that are not graphics
                // engine downloads.
                return this.GetDownloadPathUnhandled(interactionCategory);
            }
            if (customId.HasValue)
            {
                // Example: each call yields a fresh path such as <temp>\<new guid>.zip and
                // overwrites the stored path. Only the most recent package is therefore cleaned up
                // after completion.
                _downloadedGraphicsEnginePackagePath = Path.Combine(LantavoNewTools.GetTempPath(),
                                                                  Guid.NewGuid().ToString() + ".zip");
                return new Tuple<string, bool>(_downloadedGraphicsEnginePackagePath, true);
            }
            else
            {
                // Without a customId no path is offered and the stored path is left unchanged.
                return null;
            }
        }


        /// <summary>
        /// Starts the graphics engine provider if not started already.
        /// </summary>
        /// <returns>True if graphics engine provider is available.</returns>
        [LantavoTraceEntryExit]
        public bool StartGraphicsEngineProvider()
        {
            // Initialize runs on every call, including when a provider is already published. The
            // outcome is read from Initialized rather than from a return value.
            _injectedGraphicsEngineProvider.Initialize();

            if (_injectedGraphicsEngineProvider.Initialized)
            {
                // Publishing goes through the property setter, so listeners are notified only when
                // the published reference actually changes.
                GraphicsEngineProvider = _injectedGraphicsEngineProvider;
            }
            else
            {
                GraphicsEngineProvider = null;
            }

            // The result mirrors whether a provider is published after this call, and it can turn
            // false after an earlier true.
            return GraphicsEngineProvider != null;
        }

        /// <summary>
        /// The worker behind the execution helper. It returns early when there is nothing to do,
        /// and otherwise removes the local engine and asks the server for a new package.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "General exception is sufficient here.")]
        private async Task RequestGraphicsEngineDownloadViaExecutionHelperAsync()
        {
            if (_injectedGraphicsEngineProvider == null)
            {
                // The field is assigned only in the constructor, which rejects null, so this guard
                // does not trigger for a constructed instance.
                return;
            }

            // When the user is not logged on the worker does nothing, not even erase the engine.
            if (ConnectionController.IsLoggedOn)
            {
                // With no published provider (never started, or failed to initialize), the version
                // check is skipped and the engine is erased and downloaded again unconditionally.
                if (GraphicsEngineProvider != null)
                {
                    var serverVersion = GetServerGraphicsEngineVersion();
                    // A missing server version keeps the running engine untouched rather than
                    // risking an erase with nothing to replace it.
                    if (String.IsNullOrEmpty(serverVersion))
                    {
                        LantavoTracer.TraceWarning("Local graphics engine is {0}, but server didn't provide graphics engine version.",
                                                GraphicsEngineProvider.GraphicsEngineVersion);
                        return;
                    }
                    // Exact, case-sensitive string equality. Any difference, including formatting,
                    // counts as outdated.
                    if (serverVersion == GraphicsEngineProvider.GraphicsEngineVersion)
                    {
                        return;
                    }

                    LantavoTracer.TraceInfo("Local graphics engine is {0}, server graphics engine is {1}. Stopping and downloading new package.",
                        GraphicsEngineProvider.GraphicsEngineVersion, serverVersion);

                    // The published provider is cleared on the dispatcher and awaited, so
                    // listeners are notified before StopGraphicsEngine runs.
                    await LantavoDispatcherHelper.RunNormalPriorityAsync(() =>
                    {
                        GraphicsEngineProvider = null;
                    });

                    _injectedGraphicsEngineProvider.StopGraphicsEngine();
                }


                // Allows at most 10 erase attempts. Example: if every attempt fails, localRetries
                // counts 9 down to 0, and each failure sleeps 500 ms. That includes the last one,
                // so the worst case adds about 5 seconds.
                var localRetries = _maxEraseRetry;
                var success = false;
                while (!success && (localRetries > 0))
                {
                    localRetries--;
                    // The OR assignment keeps success true once any attempt succeeds, which ends
                    // the loop.
                    success |= _injectedGraphicsEngineProvider.EraseGraphicsEngine();
                    if (!success)
                    {
                        LantavoTracer.TraceWarning("Graphics engine not deleted successfully. Trying again {0} times", localRetries);
                        // The Thread.Sleep is executed on a background thread in the execution helper
                        // and thus does not block the UI.
                        System.Threading.Thread.Sleep(500);
                    }
                }
                // A download is requested only after the old engine is gone, which keeps the
                // folder empty for the check in InformDownloadFinished.
                if (success)
                {
                    RequestGraphicsEngineDownload();
                }
                else
                {
                    LantavoTracer.TraceError("Graphics engine could not be deleted. Skipping to download new.");
                    // When the erase fails, no download is requested and the stored version is
                    // erased instead.
                    _injectedGraphicsEngineProvider.EraseGraphicsEngineVersion();
                }
            }
        }
    }
}
