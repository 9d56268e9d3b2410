using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace PelroLia.Interfaces
{
    /// <summary>
    /// What one send-and-read exchange of Network collects. A device answers every repeat of a
    /// broadcast, so an answer equal to one already kept is dropped.
    /// </summary>
    internal sealed class NetworkReceiveState : IDisposable
    {
        readonly List<byte[]> _responses = new List<byte[]>();

        public NetworkReceiveState(UdpClient client, byte[] command)
        {
            Client = client;
            Command = command;
            Continue = true;
            WaitHandle = new ManualResetEvent(false);
        }

        public UdpClient Client { get; }

        public byte[] Command { get; }

        /// <summary>
        /// False once no more answers are awaited.
        /// </summary>
        public bool Continue { get; set; }

        public EventWaitHandle WaitHandle { get; }

        public void AddResponse(byte[] response)
        {
            lock (_responses)
            {
                if (!_responses.Any(x => x.SequenceEqual(response)))
                    _responses.Add(response);
            }
        }

        public List<byte[]> GetResponses()
        {
            lock (_responses)
            {
                return _responses.ToList();
            }
        }

        public void Dispose()
        {
            WaitHandle.Close();
        }
    }
}
