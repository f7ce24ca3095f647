// The client program's part, in a few lines: composes the library on the stand-ins with Ninject,
// installs the graphics engine from the package on logon, then detects and previews each file.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using De.Lantavo.Client.Common;
using De.Lantavo.Client.Common.Controllers;
using De.Lantavo.Common.Components;
using De.Lantavo.Common.FileSystem;
using De.Lantavo.Common.Model;
using De.Lantavo.GraphicsEngine;
using De.Lantavo.GraphicsEngine.Fca;
using De.Lantavo.GraphicsEngine.Fca.Data;
using De.Lantavo.Stubs;
using Ninject;

// Needs the package path and at least one file; exit code 2 marks wrong usage, 1 a failed install
// and 0 success.
if (args.Length < 2)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- PACKAGE.zip FILE.pgm [FILE.pgm...]");
    return 2;
}
// Sends the library's Trace output to the console's error stream, which keeps it apart from the
// report written to standard output.
Trace.Listeners.Add(new ConsoleTraceListener(true));
// A new GUID per run keeps runs from sharing a data directory; the colour profile directory lies
// inside it.
LantavoClientSetting.DataDirectoryPath = Path.Combine(Path.GetTempPath(), "lantavo-example-" + Guid.NewGuid());

var server = new LantavoServerStandIn { PackagePath = Path.GetFullPath(args[0]) };
var settings = new LantavoClientSettingStandIn();
var kernel = new StandardKernel();
// One instance answers both interfaces, so calls made on server act on the same object that every
// consumer of either interface receives.
kernel.Bind<ILantavoCommunicationContext, ILantavoConnectionController>().ToConstant(server);
kernel.Bind<ILantavoClientSettingController<ILantavoGraphicsEngineClientSetting>, ILantavoSettingController>().ToConstant(settings);
// Singleton scope makes the later kernel.Get call return the same command manager that the engine
// uses, which the error subscription depends on.
kernel.Bind<ILantavoGraphicsCoreCommandManager>().To<LantavoGraphicsCoreCommandManager>().InSingletonScope();
kernel.Bind<ILantavoFileSystemFactory>().ToConstant(new LantavoLocalFileSystemFactory(5));
kernel.Bind<ILantavoColorProfileProvider>().ToConstant(new LantavoColorProfileProviderStandIn(Path.Combine(LantavoClientSetting.DataDirectoryPath, "Profiles")));
kernel.Bind<ILantavoProviders>().To<LantavoProvidersStandIn>().InSingletonScope();
kernel.Bind<ILantavoChangesManager>().To<LantavoChangesManager>().InSingletonScope();
kernel.Bind<ILantavoFilterChainManager>().To<LantavoFilterChainManager>().InSingletonScope();
kernel.Bind<ILantavoGraphicsEngineProvider>().To<LantavoClientGraphicsEngineProvider>().InSingletonScope();
kernel.Bind<ILantavoGraphicsEngineController>().To<LantavoGraphicsEngineController>().InSingletonScope();

var controller = kernel.Get<ILantavoGraphicsEngineController>();
// Subscribed before starting the provider and logging on, so an early change is not missed; the
// first change of any property decides, true only if a provider exists by then.
var published = new TaskCompletionSource<bool>();
controller.PropertyChanged += (s, e) => published.TrySetResult(controller.GraphicsEngineProvider != null);
Console.WriteLine("Provider started before logon: {0}", controller.StartGraphicsEngineProvider());
server.LogOn();
// A timeout after 30 seconds, or a first change without a provider, ends the run with 1.
if (!published.Task.Wait(TimeSpan.FromSeconds(30)) || !published.Task.Result)
{
    Console.Error.WriteLine("The graphics engine was not installed from {0}.", server.PackagePath);
    return 1;
}
var provider = controller.GraphicsEngineProvider;
Console.WriteLine("Graphics engine {0} installed; the server hosts {1}.", provider.GraphicsEngineVersion, controller.GetServerGraphicsEngineVersion());

// A failed detection raises no provider event, so the engine's error ends the wait.
var detections = new System.Collections.Concurrent.ConcurrentDictionary<Guid, TaskCompletionSource<LantavoFileDetail>>();
// The indexer throws for an unknown id, so each entry must be stored before its detection starts.
provider.FileDetailsDone += (s, e) => detections[e.InteractionId].TrySetResult(e.FileDetail);
kernel.Get<ILantavoGraphicsCoreCommandManager>().ExecutingCommandError += (s, e) =>
{
    // Only size detection errors end a wait; for them the cast takes the command's Tag as the
    // interaction id.
    if (e.Command.CommandType == LantavoGffCommandType.SizeDetection)
    {
        detections[(Guid)e.Command.CommandParameter.Tag].TrySetResult(null);
    }
};
foreach (var path in args.Skip(1).Select(Path.GetFullPath))
{
    Console.WriteLine(path);
    var interactionId = Guid.NewGuid();
    // Stored before the request, so a result raised before CalculateFileDetails returns still
    // finds its entry.
    var detection = detections[interactionId] = new TaskCompletionSource<LantavoFileDetail>();
    provider.CalculateFileDetails(interactionId, null, kernel.Get<ILantavoFileSystemFactory>().CreateFileInfo(path), false, false);
    // A timeout and a failed detection both give null.
    var detail = detection.Task.Wait(TimeSpan.FromSeconds(30)) ? detection.Task.Result : null;
    if (detail == null)
    {
        Console.WriteLine("  not detected: missing, or not a binary PGM file");
        continue;
    }
    // The foreach cast throws InvalidCastException for any page that is not a raster page.
    foreach (LantavoRasterPageDetail page in detail.PageDetails)
    {
        // Example: 210 mm at 300 dpi is 210 × 300 ÷ 25.4 = 2480.3, rounded to 2480 pixels.
        var pixels = page.Size.ToPixelSize(page.Resolution);
        Console.WriteLine("  page: {0} x {1} pixels, {2:0.##} x {3:0.##} mm, {4} dpi", pixels.Width, pixels.Height, page.Size.Width, page.Size.Height, page.Resolution.Horizontal);
    }
    // Example: scan.pgm becomes scan.preview.pgm in the same directory as the input.
    var previewPath = Path.ChangeExtension(path, ".preview.pgm");
    // Page 0 only; True means the engine called back with success within 30 seconds.
    Console.WriteLine("  Small preview {0}: {1}", previewPath, Await(callback => provider.CreatePreview(Guid.NewGuid(), detail, 0, previewPath, LantavoStandardPreviewSize.Small, callback)));
    // Page size at 72 dpi: 210 mm gives 595 pixels, so after integer division the left half is 297
    // wide.
    var pagePixels = detail.PageDetails[0].Size.ToPixelSize(new LantavoResolution(72));
    var leftHalf = new[] { new LantavoGffPreviewTile(new LantavoPixelRectangle(0, 0, pagePixels.Width / 2, pagePixels.Height)) };
    // The target is the full page size with ratio 1; only the colour mode is set, and the other
    // filter settings stay null.
    Console.WriteLine("  tile preview of the left half: {0}", Await(callback => provider.CreateTilePreview(Guid.NewGuid(), detail, 0, leftHalf,
        new LantavoPixelSizeWithScaling(pagePixels, 1), new LantavoTilePreviewFilterContainer { ColorMode = LantavoColorMode.Grayscale }, callback)));
}
// The engine is stopped before the per-run directory and its profiles are deleted recursively.
provider.StopGraphicsEngine();
Directory.Delete(LantavoClientSetting.DataDirectoryPath, true);
return 0;

// Adapts a callback-style request to a bool: false on failure or after 30 seconds; TrySetResult
// ignores any later callback.
static bool Await(Action<Action<bool>> request)
{
    var result = new TaskCompletionSource<bool>();
    request(success => result.TrySetResult(success));
    return result.Task.Wait(TimeSpan.FromSeconds(30)) && result.Task.Result;
}
