using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using PelroLia;

namespace PipeProtocol
{
    /// <summary>
    /// The pipe through which a second start of the program hands its file to the first one.
    /// The running instance listens; every message sets LastPath and raises OpenMHX, possibly
    /// on the pipe's thread.
    /// </summary>
    public static class PipeWorker
    {
        private static volatile string _lastPath = "";
        private static volatile bool _running;
        private static Thread _thread;

        public static event EventHandler OpenMHX;

        public static string LastPath => _lastPath;

        /// <summary>
        /// One name per product and logged-on session, so two users do not cross.
        /// </summary>
        private static string PipeName
        {
            get
            {
                int session;
                try
                {
                    session = Process.GetCurrentProcess().SessionId;
                }
                catch (Exception)
                {
                    session = 0;
                }
                return OEM.Product + ".MHX." + session;
            }
        }

        public static void Start()
        {
            if (_running)
            {
                return;
            }
            _running = true;
            _thread = new Thread(Listen) { IsBackground = true, Name = "PipeWorker" };
            _thread.Start();
        }

        public static void Stop()
        {
            _running = false;
            // A connection of our own wakes the listener, which then sees it should stop.
            Send(null);
        }

        private static void Listen()
        {
            while (_running)
            {
                try
                {
                    using (var server = new NamedPipeServerStream(PipeName, PipeDirection.In))
                    {
                        server.WaitForConnection();
                        if (!_running)
                        {
                            return;
                        }
                        using (var reader = new StreamReader(server, Encoding.UTF8))
                        {
                            _lastPath = reader.ReadToEnd().Trim();
                        }
                    }
                    OpenMHX?.Invoke(null, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Log.Add(ex);
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Hands a path to the running instance; false when none answers within the timeout.
        /// </summary>
        public static bool Send(string path, int timeout = 2000)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
                {
                    client.Connect(timeout);
                    var bytes = Encoding.UTF8.GetBytes(path ?? "");
                    client.Write(bytes, 0, bytes.Length);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Add(ex);
                return false;
            }
        }
    }
}
