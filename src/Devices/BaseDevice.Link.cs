using System;
using PelroLia.Interfaces;
using static PelroLia.LocaleBase;

namespace PelroLia.Devices
{
    /// <summary>
    /// The link of the device: the interface object given by SetInterface, which also brings
    /// the status and the operation, and one request-and-answer exchange over COM, USB or UDP.
    /// </summary>
    public partial class BaseDevice
    {
        #region Fields

        protected BootInterfaceBase _interface;

        /// <summary>Frame to send; ComTx sends _txLen bytes of it.</summary>
        protected byte[] _txBuf = new byte[4096];
        protected int _txLen;

        /// <summary>Last answer: header [0..3], command [4], data from _rxData.</summary>
        protected byte[] _rxBuf = new byte[4096];

        /// <summary>First data byte of a READ answer on COM and USB.</summary>
        protected int _verifyRxShift = 8;

        /// <summary>Where the data of the last answer starts: 5 on COM and USB, 10 on UDP.</summary>
        int _rxData = 5;

        /// <summary>Error code of the last refused request; -1 when no answer came.</summary>
        int _rxError;

        bool _connected;
        bool _lostConnectionRaised;

        #endregion

        #region Interface binding

        /// <summary>
        /// Where messages, errors and progress go: the interface's status, else the main window's.
        /// </summary>
        public IStatus Status => _interface != null ? _interface.Status : PelroLia.Common.StaticStatus.Status;

        protected IOperation Operation => _interface?.Operation ?? PelroLia.Common.StaticStatus.Operation;

        public BootInterfaceUsb UsbInterface => _interface as BootInterfaceUsb;

        /// <summary>Serial number read at connect.</summary>
        public uint SerialNumber { get; protected set; }

        public string SerialNumberText =>
            SerialNumber == 0 || SerialNumber == uint.MaxValue ? Locale.BaseDevice.NotSerialNumber : SerialNumber.ToString();

        /// <summary>
        /// The open link dropped without a reset being asked for.
        /// </summary>
        public event EventHandler LostConnection;

        /// <summary>
        /// Takes the link for the next operations; another open link is closed first, and null
        /// releases everything.
        /// </summary>
        public void SetInterface(BootInterfaceBase iface)
        {
            if (iface == _interface) return;
            CloseLink();
            _interface = iface;
        }

        protected BootInterfaceType LinkType => _interface?.Type ?? BootInterfaceType.None;

        void CloseLink()
        {
            _connected = false;
            ComClose();
            UsbClose();
            UdpClose();
        }

        void OnLostConnection()
        {
            if (_lostConnectionRaised) return;
            _lostConnectionRaised = true;
            _connected = false;
            LostConnection?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Requests

        /// <summary>
        /// Sends one command and waits for its answer on the current link; true when the device
        /// accepted it. A refusal leaves its code in _rxError; nothing is reported here.
        /// </summary>
        protected bool Request(byte cmd, byte[] data = null, int polls = 10)
        {
            _rxError = -1;
            bool received = false;
            switch (LinkType)
            {
                case BootInterfaceType.Com:
                    _txLen = _txBuf.FillTxBytes(0x48, 0x6A, cmd, data);
                    ComTx(true);
                    for (int i = 0; i < polls && !received; i++) received = ComRx();
                    break;
                case BootInterfaceType.Usb:
                    _usb.WriteRAW(_txBuf, _txBuf.FillTxBytes(0x48, 0x6A, cmd, data));
                    received = UsbRx(false, false);
                    break;
                case BootInterfaceType.Eth:
                    UdpBootCmd.Create(IdIP, cmd, data, UseWorkId).CopyTo(_txBuf, 0);
                    for (int i = 0; i < 3 && !received; i++)
                    {
                        UdpTx();
                        received = UdpRx(2000);
                    }
                    break;
            }
            if (!received)
            {
                if (_connected && cmd != 0x09) OnLostConnection();
                return false;
            }
            if (_rxBuf[4] == (cmd | 0x80))
            {
                _rxError = _rxBuf[_rxData];
                return false;
            }
            if (_rxBuf[4] != cmd)
            {
                _rxError = 0x100;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports why the last request of cmd failed and cancels the operation.
        /// </summary>
        protected void Fail(byte cmd)
        {
            Fail(GetErrorText(cmd, _rxError));
        }

        protected void Fail(string text)
        {
            Status?.SetError(text);
            Status?.ClearMessage();
            Operation?.Cancel();
        }

        string GetErrorText(byte cmd, int code)
        {
            var locale = Locale.BaseDevice;
            switch (code)
            {
                case -1: return LinkType == BootInterfaceType.Com && !string.IsNullOrEmpty(_comException)
                        ? $"{locale.ComSendError} ({_comException})" : locale.TimeoutRequestException;
                case 0x01: return $"{locale.CommandNotAccepted}, {locale.FunctionCode} 0x{cmd:X2}";
                case 0x02: return locale.InvalidPacketLength;
                case 0x03: return cmd == 0x02 ? locale.CounterEraseBlockOutOfRange : locale.InvalidSectorAddressConfirmation;
                case 0x04: return locale.TrySafeSectorWrite;
                case 0x05: return locale.ErrorWriteToMemory;
                case 0x06: return locale.ConnectionCommandNotAccept;
                case 0x10: return locale.AuthorizeWrongPassword;
                case 0x20: return locale.DecryptKeyException;
                case 0x21: return locale.SerialNumberKeyException;
                case 0x22: return locale.InvalidPacketHeader;
                case 0x23: return locale.OptionActivatedException;
                case 0x30: return locale.SerialNumberSetException;
                case 0x31: return locale.ResetCfgException;
                case 0x100: return locale.WrongAnswerToCommand;
                default: return $"{locale.CommandNotAccepted}, {locale.ExceptionCode} 0x{code:X2}";
            }
        }

        /// <summary>Data byte i of the last answer.</summary>
        protected byte RxData(int i) => _rxBuf[_rxData + i];

        /// <summary>
        /// Byte address in GetShiftBytesLength() bytes, masked by GetShiftMask().
        /// </summary>
        byte[] Address(int offset)
        {
            return BitConverter.GetBytes((uint)offset & GetShiftMask()).TakeArray(0, GetShiftBytesLength());
        }

        bool AddressEchoed(int offset)
        {
            var address = Address(offset);
            for (int i = 0; i < address.Length; i++)
            {
                if (RxData(i) != address[i]) return false;
            }
            return true;
        }

        protected virtual uint GetShiftMask() => 0x00FFFFFF;

        protected virtual int GetShiftBytesLength() => 3;

        /// <summary>
        /// The password as the connect command carries it: ASCII, zero padded to 32 bytes.
        /// </summary>
        static byte[] PasswordBytes(string password)
        {
            var bytes = new byte[32];
            var text = System.Text.Encoding.ASCII.GetBytes(password ?? "");
            Array.Copy(text, bytes, Math.Min(text.Length, 32));
            return bytes;
        }

        #endregion
    }
}
