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

        /// <summary>
        /// The device stand-in playing the given devices (see StandIn.Spec).
        /// </summary>
        public StandIn(params string[] devices)
        {
            _process = Start("device", "device-standin", "--state \"{0}\" " + string.Join(" ", devices.Select(x => $"--device \"{x}\"")));
        }

        StandIn(string folder, string program, string args)
        {
            _process = Start(folder, program, args);
        }

        /// <summary>
        /// The firmware server stand-in serving StateDir.
        /// </summary>
        public static StandIn FirmwareServer() => new StandIn("firmware-server", "firmware-server", "\"{0}\" http://127.0.0.1:8000/");

        /// <summary>
        /// Runs stubs/FOLDER/bin/Release/net10.0/PROGRAM.dll; {0} in the arguments is StateDir.
        /// </summary>
        Process Start(string folder, string program, string args)
        {
            var root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            var dll = Path.Combine(root, "stubs", folder, "bin/Release/net10.0", program + ".dll");
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" " + string.Format(args, StateDir)) { UseShellExecute = false, RedirectStandardOutput = true });
            if (process.StandardOutput.ReadLine() != "ready")
                throw new InvalidOperationException(program + " did not start");
            return process;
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
