using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using OrderCentral.StubServer;

namespace OrderCentral.Tests
{
    /// <summary>
    /// Hosts the stubs/ server in-process on a free loopback port for the whole test run, and keeps
    /// the settings file of the run in a temporary folder.
    /// </summary>
    [SetUpFixture]
    public class StubServerHost
    {
        public static StubServer.StubServer Server { get; private set; }
        public static string Address { get; private set; }
        public static string Folder { get; private set; }
        private Microsoft.AspNetCore.Builder.WebApplication app;

        [OneTimeSetUp]
        public void Start()
        {
            Folder = Path.Combine(Path.GetTempPath(), "ordercentral-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("ORDERCENTRAL_SETTINGS_FILE", Path.Combine(Folder, "settings.json"));
            Server = new StubServer.StubServer(Path.Combine(AppContext.BaseDirectory, "data.json"), Path.Combine(Folder, "server-logs"));
            app = Server.Build("http://127.0.0.1:0");
            app.StartAsync().GetAwaiter().GetResult();
            Address = app.Urls.First();
        }

        [OneTimeTearDown]
        public void Stop()
        {
            app.StopAsync().GetAwaiter().GetResult();
        }
    }
}
