using System;
using System.Threading;
using PipeProtocol;
using Xunit;

namespace PelroLia.Tests
{
    /// <summary>
    /// Listens on the program's pipe as a running instance does, and runs Main once while this
    /// test process holds the single-instance guard, so Main hands its start over the pipe and
    /// ends. Running Main makes PelroLia the entry assembly, whose device classes DeviceList
    /// lists, so this comes before every test.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        readonly Mutex _instance;

        public ProgramFixture()
        {
            PipeWorker.Start();
            _instance = new Mutex(true, "Local\\" + OEM.Product + ".SingleInstance", out _);
            AppDomain.CurrentDomain.ExecuteAssembly(typeof(State).Assembly.Location, new string[0]);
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
