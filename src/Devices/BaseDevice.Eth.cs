using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using PelroLia.Interfaces;
using static PelroLia.LocaleBase;

namespace PelroLia.Devices
{
    /// <summary>
    /// Ethernet link: the device is reset into its bootloader, which then answers the boot
    /// frames on UDP 4554 at the device's address.
    /// </summary>
    public partial class BaseDevice
    {
        UdpClient _udp;
        IPEndPoint _udpTarget;

        bool ConnectEth()
        {
            var eth = (BootInterfaceEth)_interface;
            var address = eth.ResolveAddress();
            if (address == null)
            {
                Fail(Locale.BaseDevice.DeviceNotFound);
                return false;
            }
            _udpTarget = new IPEndPoint(address, UdpBootCmd.Port);
            _udp = new UdpClient(AddressFamily.InterNetwork);

            // A device already in its bootloader answers at once.
            if (!EthPing(false))
            {
                Status?.SetMessage(Locale.BaseDevice.SetBootMode, true);
                if (EthResetFindIP)
                {
                    try
                    {
                        // A device missing from the last discovery is looked for once more.
                        var password = Encoding.ASCII.GetBytes(Password ?? "");
                        if (!Network.Reset(address, IdIP, eth.SerialNumber, password))
                        {
                            Network.Discover();
                            Network.Reset(address, IdIP, eth.SerialNumber, password);
                        }
                    }
                    catch (PasswordException)
                    {
                        Fail(Locale.BaseDevice.AuthorizeWrongPassword);
                        return false;
                    }
                }
                else
                {
                    SendBootStart(address, eth.SerialNumber);
                }
                if (!WaitResetDevice()) return false;
            }
            return SendConnect();
        }

        /// <summary>
        /// The boot start datagram (UdpBootStart): "BOOT", the ID, the serial (0 for any), the
        /// address and the password.
        /// </summary>
        void SendBootStart(IPAddress address, uint serial)
        {
            var start = new UdpBootStart
            {
                boot = 0x544F4F42,
                ID = IdIP,
                serial = serial == uint.MaxValue ? 0 : serial,
                IP = BitConverter.ToUInt32(address.GetAddressBytes(), 0),
                password = (Password ?? "").ToCharArray(),
            };
            var datagram = new byte[48];
            BitConverter.GetBytes(start.boot).CopyTo(datagram, 0);
            BitConverter.GetBytes(start.ID).CopyTo(datagram, 4);
            BitConverter.GetBytes(start.serial).CopyTo(datagram, 8);
            BitConverter.GetBytes(start.IP).CopyTo(datagram, 12);
            PasswordBytes(new string(start.password)).CopyTo(datagram, 16);
            try
            {
                _udp.Send(datagram, datagram.Length, _udpTarget);
            }
            catch (SocketException)
            {
                Status?.SetError(Locale.BaseDevice.ErrorFailToSendUdpData);
            }
        }

        /// <summary>
        /// Pings the bootloader every half second for up to 15 s.
        /// </summary>
        bool WaitResetDevice()
        {
            Status?.SetMessage(Locale.BaseDevice.WaitResetDevice, true);
            var timer = Stopwatch.StartNew();
            while (timer.ElapsedMilliseconds < 15000)
            {
                if (EthPing(false)) return true;
                if (!Operation.IsRunning()) return false;
            }
            Fail(Locale.BaseDevice.DeviceLost);
            return false;
        }

        void UdpClose()
        {
            _udp?.Close();
            _udp = null;
        }

        /// <summary>
        /// Sends the boot frame in _txBuf; its length comes from its header.
        /// </summary>
        protected void UdpTx()
        {
            try
            {
                var length = BitConverter.ToUInt16(_txBuf, 2) + 4;
                _udp.Send(_txBuf.TakeArray(0, length), length, _udpTarget);
            }
            catch (Exception ex) when (ex is SocketException || ex is NullReferenceException || ex is ObjectDisposedException)
            {
                Status?.SetError(Locale.BaseDevice.ErrorFailToSendUdpData);
            }
        }

        /// <summary>
        /// Waits for the answer to the frame in _txBuf: same command, or the command with its
        /// error bit, and a length that fits the datagram.
        /// </summary>
        protected bool UdpRx(int timeoutMs)
        {
            if (_udp == null) return false;
            var timer = Stopwatch.StartNew();
            while (timer.ElapsedMilliseconds < timeoutMs)
            {
                byte[] answer;
                try
                {
                    _udp.Client.ReceiveTimeout = Math.Max(1, timeoutMs - (int)timer.ElapsedMilliseconds);
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    answer = _udp.Receive(ref from);
                }
                catch (SocketException)
                {
                    return false;
                }
                if (answer.Length >= UdpBootCmd.DataOffset && answer.Length <= _rxBuf.Length && answer[0] == 0x48 && answer[1] == 0x6A
                    && BitConverter.ToUInt16(answer, 2) + 4 == answer.Length && (answer[4] & 0x7F) == _txBuf[4])
                {
                    answer.CopyTo(_rxBuf, 0);
                    _rxData = UdpBootCmd.DataOffset;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// One PING of the bootloader.
        /// </summary>
        protected bool EthPing(bool showError)
        {
            UdpBootCmd.Create(IdIP, 0x0E, null, UseWorkId).CopyTo(_txBuf, 0);
            UdpTx();
            var answered = UdpRx(500);
            if (!answered && showError) Fail(Locale.BaseDevice.DeviceLost);
            return answered;
        }

        /// <summary>
        /// Reads the metrological firmware over Ethernet.
        /// </summary>
        protected virtual void EthGetMeter(string filePath)
        {
            ReadMeter(filePath);
        }

        protected virtual void EthOnBeforeProgram()
        {
        }
    }
}
