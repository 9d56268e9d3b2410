using System;
using System.IO.Ports;
using System.Threading;
using PelroLia.Interfaces;
using static PelroLia.LocaleBase;

namespace PelroLia.Devices
{
    /// <summary>
    /// COM link: the application protocol switches the device into the bootloader at the user's
    /// baud rate and address; the bootloader then talks at 115200, no parity.
    /// </summary>
    public partial class BaseDevice
    {
        protected WinApiSerialPort _sp;

        /// <summary>Last COM failure, shown with ComSendError.</summary>
        protected string _comException;

        protected bool ComOpen(int baudRate, int firstByteTime)
        {
            _sp.PortName = ComPortName;
            _sp.BaudRate = baudRate;
            return _sp.Open(firstByteTime);
        }

        protected void ComClose()
        {
            _sp?.Close();
        }

        /// <summary>
        /// Sends _txLen bytes of _txBuf; with b the length field is written first.
        /// </summary>
        protected void ComTx(bool b)
        {
            try
            {
                if (b) BitConverter.GetBytes((ushort)(_txLen - 4)).CopyTo(_txBuf, 2);
                _sp.Write(_txBuf.TakeArray(0, _txLen));
            }
            catch (Exception ex)
            {
                _comException = ex.Message;
            }
        }

        /// <summary>
        /// One attempt to read a whole answer into _rxBuf.
        /// </summary>
        protected bool ComRx()
        {
            try
            {
                if (_sp.Read(_rxBuf, 0, 1) < 1)
                {
                    _comException = Locale.BaseDevice.TimeoutRequestException;
                    return false;
                }
                if (_rxBuf[0] != 0x48 || _sp.Read(_rxBuf, 1, 3) < 3 || _rxBuf[1] != 0x6A)
                {
                    _comException = Locale.BaseDevice.PacketHeaderLost;
                    return false;
                }
                var length = BitConverter.ToUInt16(_rxBuf, 2);
                if (length + 4 > _rxBuf.Length)
                {
                    _comException = Locale.BaseDevice.InvalidPacketLength;
                    return false;
                }
                if (_sp.Read(_rxBuf, 4, length) < length)
                {
                    _comException = Locale.BaseDevice.TimeoutRequestException;
                    return false;
                }
                _rxData = 5;
                return true;
            }
            catch (Exception ex)
            {
                _comException = ex.Message;
                return false;
            }
        }

        bool ConnectCom()
        {
            _comException = null;
            _sp = new WinApiSerialPort(ComPortName, ComPortSpeed > 0 ? ComPortSpeed : 115200);
            if (!ComOpen(_sp.BaudRate, 100))
            {
                Fail(Locale.BaseDevice.DeviceIsBusy);
                return false;
            }
            PreresetCom(SecureConnect);
            if (!_sp.Online)
            {
                Fail(Locale.BaseDevice.PortOpenFailure);
                return false;
            }
            return ComStart();
        }

        /// <summary>
        /// Switches the device into the bootloader through its application protocol, then opens
        /// the port again as the bootloader wants it.
        /// </summary>
        protected virtual void PreresetCom(bool secureConnect)
        {
            Status?.SetMessage(Locale.BaseDevice.SetBootMode, true);
            _txLen = _txBuf.FillTxBytes(0x48, 0x6A, 0x00, BitConverter.GetBytes((ushort)ComPortAddress));
            ComTx(true);
            ComRx();
            ComClose();
            Status?.SetMessage(Locale.BaseDevice.WaitResetDevice, true);
            Thread.Sleep(1000);
            _sp.Parity = Parity.None;
            ComOpen(115200, 100);
        }

        /// <summary>
        /// The bootloader handshake over COM.
        /// </summary>
        protected virtual bool ComStart()
        {
            return SendConnect();
        }

        protected virtual void ComErase()
        {
            ErasePages();
        }

        protected virtual void ComProgram(string filePath)
        {
            WritePages();
        }

        protected virtual void ComOnBeforeProgram()
        {
        }
    }
}
