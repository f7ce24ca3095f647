using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using De.Lantavo.Client.Common;
using De.Lantavo.GraphicsEngine.Fca;
using De.Lantavo.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace De.Lantavo.Tests
{
    /// <summary>
    /// A data folder of its own, and the provider on the stand-ins, as the client program joins them.
    /// </summary>
    public abstract class TestFiles : IDisposable
    {
        /// <summary>
        /// Each test instance gets a new folder, named with a fresh GUID.
        /// </summary>
        protected readonly string DataDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lantavo-" + Guid.NewGuid())).FullName;
        protected readonly LantavoClientSettingStandIn Settings = new LantavoClientSettingStandIn();
        protected readonly LantavoGraphicsCoreCommandManager Engine = new LantavoGraphicsCoreCommandManager();
        protected readonly LantavoProvidersStandIn Providers = new LantavoProvidersStandIn();
        protected readonly LantavoClientGraphicsEngineProvider Provider;

        protected TestFiles()
        {
            // Set before the provider is built, so the engine folder resolves inside this test's
            // folder.
            LantavoClientSetting.DataDirectoryPath = DataDirectory;
            Provider = new LantavoClientGraphicsEngineProvider(Engine, new LantavoLocalFileSystemFactory(5), Settings, Settings,
                new LantavoColorProfileProviderStandIn("/profiles"), Providers, new LantavoFilterChainManager(Engine));
        }

        protected string EngineFolder => Path.Combine(DataDirectory, "GraphicsEngine");

        public virtual void Dispose()
        {
            Provider.StopGraphicsEngine();
            Directory.Delete(DataDirectory, true);
        }

        protected static string FileList(string version) =>
            "<LantavoFileList><LantavoHeader><XmlFile><Version>" + version + "</Version></XmlFile></LantavoHeader></LantavoFileList>";

        protected void InstallEngine(string version = "1.0")
        {
            Directory.CreateDirectory(EngineFolder);
            File.WriteAllText(Path.Combine(EngineFolder, "GraphicsEngineFiles.xml"), FileList(version));
        }

        protected string WritePackage(string name, string version)
        {
            var path = Path.Combine(DataDirectory, name);
            // The inner writer is disposed first, which flushes the entry before the archive is
            // closed.
            using (var package = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(package.CreateEntry("GraphicsEngineFiles.xml").Open()))
            {
                writer.Write(FileList(version));
            }
            return path;
        }

        /// <summary>
        /// Writes a binary PGM of the given size whose grey value is 50 plus the column.
        /// </summary>
        protected string WritePgm(string name, int width, int height)
        {
            var path = Path.Combine(DataDirectory, name);
            // The header carries a comment line, so readers must skip it.
            var header = System.Text.Encoding.ASCII.GetBytes($"P5\n# test\n{width} {height}\n255\n");
            var pixels = new byte[width * height];
            for (var i = 0; i < pixels.Length; i++)
            {
                // i % width is the column, so a width of 144 gives values 50 to 193; widths above
                // 206 make the byte cast wrap past 255.
                pixels[i] = (byte)(50 + i % width);
            }
            using (var file = File.Create(path))
            {
                file.Write(header);
                file.Write(pixels);
            }
            return path;
        }

        protected static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            // The condition is checked before the timeout, so one already true returns at once.
            // Otherwise it polls every 10 ms for up to 10 seconds.
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                Thread.Sleep(10);
            }
        }
    }
}
