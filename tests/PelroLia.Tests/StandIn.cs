using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PelroLia.Devices;

namespace PelroLia.Tests
{
    /// <summary>
    /// Runs the device stand-in (stubs/device) with the given devices for one test class, and
    /// reads the state it keeps per device. The tests run in the project's network namespace.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        readonly Process _process;

        public string StateDir { get; } = Mhx.TempDir();

        public StandIn(params string[] devices)
        {
            var root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            var dll = Path.Combine(root, "stubs/device/bin/Release/net10.0/device-standin.dll");
            var args = $"\"{dll}\" --state \"{StateDir}\" " + string.Join(" ", devices.Select(x => $"--device \"{x}\""));
            _process = Process.Start(new ProcessStartInfo("dotnet", args) { UseShellExecute = false, RedirectStandardOutput = true });
            if (_process.StandardOutput.ReadLine() != "ready")
                throw new InvalidOperationException("the device stand-in did not start");
        }

        /// <summary>
        /// Stand-in arguments of a device of this model, from the model's own parameters.
        /// </summary>
        public static string Spec(BaseDevice model, string name, uint serial, int mac, string ip, string extra = "")
        {
            return $"name={name},id=0x{model.IdIP:X8},idcom=0x{model.IdCom:X8},idhash=0x{model.IdHash:X8},serial={serial}," +
                $"mac=02:00:00:00:00:{mac:X2},ip={ip},mask=255.255.255.0,gw=10.77.0.1,size={model.HexSize},protect={model.HexProtect}" +
                (extra == "" ? "" : "," + extra);
        }

        public Dictionary<string, string> State(string name)
        {
            return File.ReadAllLines(Path.Combine(StateDir, name, "state.txt"))
                .Select(x => x.Split(new[] { '=' }, 2)).ToDictionary(x => x[0], x => x[1]);
        }

        public string FlashPath(string name) => Path.Combine(StateDir, name, "flash.bin");

        public void Dispose()
        {
            try { _process.Kill(); } catch (InvalidOperationException) { }
            _process.WaitForExit();
            // The ports and USB devices of this stand-in go with it.
            foreach (var variable in new[] { "WIN32STUB_COMDIR", "WIN32STUB_HIDDIR" })
            {
                var dir = Environment.GetEnvironmentVariable(variable);
                if (dir != null)
                    foreach (var file in Directory.GetFiles(dir)) File.Delete(file);
            }
        }
    }

    /// <summary>
    /// Runs view model calls on the calling thread, as the form does on its own thread.
    /// </summary>
    sealed class DirectInvoke : ISynchronizeInvoke
    {
        public bool InvokeRequired => false;
        public IAsyncResult BeginInvoke(Delegate method, object[] args) { method.DynamicInvoke(args); return null; }
        public object EndInvoke(IAsyncResult result) => null;
        public object Invoke(Delegate method, object[] args) => method.DynamicInvoke(args);
    }
}
