using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using De.Lantavo.Client.Common;
using De.Lantavo.Common;
using De.Lantavo.Stubs;
using Xunit;

namespace De.Lantavo.Tests
{
    public class ControllerTests : TestFiles
    {
        private readonly LantavoServerStandIn _server = new LantavoServerStandIn();
        private readonly LantavoGraphicsEngineController _controller;

        public ControllerTests()
        {
            _controller = new LantavoGraphicsEngineController(_server, new LantavoChangesManager(), _server, Provider);
        }

        [Fact]
        public void StartPublishesTheProviderOnlyWhenInstalled()
        {
            var published = new List<string>();
            _controller.PropertyChanged += (s, e) => published.Add(e.PropertyName);

            // No engine is installed yet, so the start fails and must not raise PropertyChanged.
            Assert.False(_controller.StartGraphicsEngineProvider());
            Assert.Null(_controller.GraphicsEngineProvider);
            Assert.Empty(published);

            InstallEngine();
            Assert.True(_controller.StartGraphicsEngineProvider());
            Assert.Same(Provider, _controller.GraphicsEngineProvider);
            // The successful start raises exactly one notification, named after the property.
            Assert.Equal(new[] { "GraphicsEngineProvider" }, published);
        }

        [Fact]
        public void ServerVersionIsEmptyWhileLoggedOff()
        {
            _server.PackagePath = WritePackage("engine.zip", "2.0");
            _controller.StartGraphicsEngineProvider();
            Assert.Equal(string.Empty, _controller.GetServerGraphicsEngineVersion());

            _server.LogOn();

            Assert.Equal("2.0", _controller.GetServerGraphicsEngineVersion());
            // Logon also sets off the download and install of the hosted 2.0 package, so the test
            // waits until that work has started the provider.
            WaitFor(() => _controller.GraphicsEngineProvider != null);
        }

        [Fact]
        public void LogonInstallsThePackageStartsTheProviderAndDeletesThePackage()
        {
            // Zips already in the temp folder are noted first, so the final wait looks only for a
            // package this test adds there.
            var tempPackages = Directory.GetFiles(Path.GetTempPath(), "*.zip");
            _server.PackagePath = WritePackage("engine.zip", "1.0");
            Assert.False(_controller.StartGraphicsEngineProvider());

            _server.LogOn();

            // The provider appears only after the downloaded 1.0 package is installed; after that,
            // the zip left in the temp folder must be deleted.
            WaitFor(() => _controller.GraphicsEngineProvider != null);
            Assert.Equal("1.0", Provider.GraphicsEngineVersion);
            WaitFor(() => !Directory.GetFiles(Path.GetTempPath(), "*.zip").Except(tempPackages).Any());
        }

        [Fact]
        public void LogonReplacesTheEngineOnlyForAnotherServerVersion()
        {
            InstallEngine("1.0");
            _server.PackagePath = WritePackage("engine.zip", "1.0");
            Assert.True(_controller.StartGraphicsEngineProvider());
            var marker = Path.Combine(EngineFolder, "marker");
            File.WriteAllText(marker, "");

            _server.LogOn();
            // Nothing observable changes when the versions match, so a fixed pause gives
            // background work time before checking that the marker and the provider survived.
            Thread.Sleep(500);
            Assert.True(File.Exists(marker));
            Assert.Same(Provider, _controller.GraphicsEngineProvider);

            _server.LogOff();
            _server.PackagePath = WritePackage("engine2.zip", "2.0");
            _server.LogOn();
            // A different server version must replace the whole engine folder, which removes the
            // marker, and restart the provider on version 2.0.
            WaitFor(() => !File.Exists(marker) && _controller.GraphicsEngineProvider != null && Provider.GraphicsEngineVersion == "2.0");
            Assert.True(Provider.Initialized);
        }

        [Fact]
        public void DownloadOfAnotherCategoryIsLeftAlone()
        {
            // Any category but the graphics engine download must get no path and a false result.
            var otherCategory = (LantavoInteractionCategory)1;
            Assert.Null(_controller.GetDownloadPath(Guid.NewGuid(), Guid.NewGuid(), otherCategory, null));
            Assert.False(_controller.InformDownloadFinished(Guid.NewGuid(), Guid.NewGuid(), otherCategory, false, WritePackage("engine.zip", "1.0")));
        }
    }
}
