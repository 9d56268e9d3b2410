using System;
using System.IO;
using System.Threading;
using PipeProtocol;
using Xunit;

namespace PelroLia.Tests
{
    /// <summary>
    /// Starts the program a second time while this test process holds the single-instance guard,
    /// as a second start beside a running window does (J7): Main hands its file over the pipe
    /// and ends. Running Main also makes PelroLia the entry assembly, whose device classes
    /// DeviceList lists, so this comes before every test.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        readonly Mutex _instance;

        public string SecondStartFile { get; } = Path.Combine(Mhx.TempDir(), "second.mhx");

        public bool Handed { get; }

        public string HandedPath { get; }

        public ProgramFixture()
        {
            PipeWorker.Start();
            var handed = new ManualResetEventSlim();
            EventHandler onOpen = (s, e) => handed.Set();
            PipeWorker.OpenMHX += onOpen;
            _instance = new Mutex(true, "Local\\" + OEM.Product + ".SingleInstance", out _);
            AppDomain.CurrentDomain.ExecuteAssembly(typeof(State).Assembly.Location, new[] { SecondStartFile });
            Handed = handed.Wait(5000);
            HandedPath = PipeWorker.LastPath;
            PipeWorker.OpenMHX -= onOpen;
        }

        public void Dispose()
        {
            PipeWorker.Stop();
            _instance.ReleaseMutex();
            _instance.Dispose();
        }
    }

    [CollectionDefinition("program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
