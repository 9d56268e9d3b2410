/*
 * The public operations wrap their work in Run, which turns any exception into a logged Fail, and
 * the link steps go through RunOnLink, which refuses to run until Connect has set _connected and
 * opens the USB device only for the step. A failure never throws; it is shown and cancels
 * Operation, and later steps check Operation.IsRunning, so Auto chains connect, erase, program,
 * verify and reset and ends the chain at the first failure. Steps exchange one frame at a time
 * through Request and read the answer through RxData, working in 1 KB pages of _memory that kBytes
 * marks as used. ReadMeter reads the metrology pages back and saves them as S-records with their
 * CRC-32.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PelroLia.Devices.Base;
using PelroLia.Interfaces;
using RenraZo.Usb;
using static PelroLia.LocaleBase;

namespace PelroLia.Devices
{
    /// <summary>
    /// The operations on the device. They run on worker threads and report through Status
    /// themselves: a failure is shown, the operation cancelled, and nothing is thrown.
    /// </summary>
    public partial class BaseDevice
    {
        /// <summary>Last file GetMeter wrote.</summary>
        string _meterPath;

        #region Public operations

        /// <summary>
        /// Opens the link, brings the device into its bootloader and makes the handshake.
        /// </summary>
        public virtual bool Connect()
        {
            return Run(() =>
            {
                // Closing first also clears _connected, so a connect made over an already open
                // link starts from closed ports.
                CloseLink();
                // Cleared so that a drop after this connect raises LostConnection again, once.
                _lostConnectionRaised = false;
                Status?.SetMessage(Locale.BaseDevice.DeviceConnection, true);
                bool connected;
                switch (LinkType)
                {
                    case BootInterfaceType.Com:
                        connected = ConnectCom();
                        break;
                    case BootInterfaceType.Usb:
                        // The USB device is closed right after the handshake; RunOnLink and Reset
                        // open it again for each step.
                        connected = UsbOpen() && SendConnect();
                        _usb?.Close();
                        break;
                    case BootInterfaceType.Eth:
                        connected = ConnectEth();
                        break;
                    default:
                        Fail(Locale.BaseDevice.ErrorConnection);
                        connected = false;
                        break;
                }
                // A failed connect leaves no port or socket open.
                if (!connected) CloseLink();
                // RunOnLink and Reset act only while this is true, and Request raises
                // LostConnection only while it is true.
                _connected = connected;
                return connected;
            }, false);
        }

        /// <summary>
        /// Update: connect, load the image, erase, program, verify unless skipped, and reset.
        /// Success is decided only by whether the operation is still running at the end.
        /// </summary>
        public virtual bool Auto(string filePath, bool skipVerify)
        {
            // The file is checked before anything is sent, so a wrong path never switches the
            // device into its bootloader.
            if (!File.Exists(filePath))
            {
                Status?.SetError(Locale.BaseDevice.FileNotFound);
                Status?.ClearMessage();
                return false;
            }

            // Connect has already shown its error and cancelled the operation.
            if (!Connect())
                return false;

            OnAfterConnectAuto();

            // The device is already in its bootloader here, so a bad image still ends with a reset
            // into the application.
            if (!CreateMemoryImage(filePath))
            {
                Status?.SetError(FirmwareVersion);
                Reset();
                return false;
            }

            // Any marked page below HexProtect means the image reaches into the protected area;
            // with HexProtect 8, pages 0 to 7 are checked, and the update stops before erasing.
            for (int i = 0; i < HexProtect; i++)
            {
                if (kBytes[i])
                {
                    Status?.SetError(Locale.BaseDevice.TrySafeSectorWrite);
                    Reset();
                    return false;
                }
            }

            // Fail cancels the operation, so a failed erase skips programming and verifying.
            if (Operation.IsRunning())
                Erase();
            if (Operation.IsRunning())
                Program(filePath);
            if (Operation.IsRunning() && !skipVerify)
                Verify(filePath);

            // The reset runs after a failure too, so the device does not stay in its bootloader.
            Reset();
            // A failure inside the reset cancels the operation as well and turns the result false.
            if (Operation.IsRunning())
            {
                Status?.SetMessage(Locale.MainForm.SuccessAllOperations, true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Erases every KB of the programming window.
        /// </summary>
        public virtual void Erase()
        {
            RunOnLink(() =>
            {
                Status?.SetMessage(Locale.BaseDevice.Erasing, true);
                // COM goes through the ComErase hook, which by default also erases page by page.
                if (LinkType == BootInterfaceType.Com)
                    ComErase();
                else
                    ErasePages();
            });
        }

        /// <summary>
        /// Writes every KB page of the image above the protected area.
        /// </summary>
        public virtual void Program(string filePath)
        {
            // The image is loaded again so that Program also works on its own, outside Auto.
            if (!CreateMemoryImage(filePath))
            {
                Fail(FirmwareVersion);
                return;
            }
            RunOnLink(() =>
            {
                switch (LinkType)
                {
                    case BootInterfaceType.Com: ComOnBeforeProgram(); break;
                    case BootInterfaceType.Usb: UsbOnBeforeProgram(); break;
                    case BootInterfaceType.Eth: EthOnBeforeProgram(); break;
                }
                // A hook that got no answer has cancelled: nothing is written then.
                if (!Operation.IsRunning()) return;
                Status?.SetMessage(Locale.BaseDevice.Programming, true);
                if (LinkType == BootInterfaceType.Com)
                    ComProgram(filePath);
                else
                    WritePages();
            });
        }

        /// <summary>
        /// Reads every page of the image back and compares it.
        /// </summary>
        public virtual void Verify(string filePath)
        {
            // Loads the image itself, like Program, so it can verify on its own.
            if (!CreateMemoryImage(filePath))
            {
                Fail(FirmwareVersion);
                return;
            }
            RunOnLink(() =>
            {
                Status?.SetMessage(Locale.BaseDevice.Verifying, true);
                var pages = UsedPages();
                for (int n = 0; n < pages.Count && Operation.IsRunning(); n++)
                {
                    // A page index becomes a byte offset: page 12 starts at 12288.
                    var offset = pages[n] * 1024;
                    if (!ReadPage(offset)) return;
                    for (int i = 0; i < 1024; i++)
                    {
                        // With _verifyRxShift 8, COM and USB data starts at _rxBuf[8], just after
                        // the 3-byte echoed address; on UDP, where _rxData is 10, it starts at
                        // _rxBuf[13].
                        if (RxData(_verifyRxShift - 5 + i) != _memory[offset + i])
                        {
                            Fail($"{Locale.BaseDevice.DataInAddressDifferent1} 0x{offset + i:X8} {Locale.BaseDevice.DataInAddressDifferent2}");
                            return;
                        }
                    }
                    // After 3 of 4 pages the bar shows 75.
                    Status?.Progress?.Set((n + 1) * 100.0 / pages.Count);
                }
                if (Operation.IsRunning())
                    Status?.SetMessage(Locale.BaseDevice.VerifySuccess, true);
            });
        }

        /// <summary>
        /// Restarts the device into its application and closes the link; nothing when not
        /// connected.
        /// </summary>
        public virtual void Reset()
        {
            Run(() =>
            {
                // Even when not connected, any port that is still open is closed.
                if (!_connected)
                {
                    CloseLink();
                    return;
                }
                // Cleared before the request, and Request also exempts command 0x09, so a device
                // that restarts without answering does not raise LostConnection.
                _connected = false;
                Status?.SetMessage(Locale.BaseDevice.Reset, true);
                try
                {
                    // The USB device is closed between steps and has to be opened for the reset;
                    // if it cannot be opened, no reset request is sent. Only COM uses the count of
                    // three polls.
                    if (LinkType != BootInterfaceType.Usb || _usb.Open())
                        Request(0x09, null, 3);
                }
                catch (HidException)
                {
                }
                // The link is closed whether or not the device answered.
                CloseLink();
                Status?.ClearMessage();
            });
        }

        /// <summary>
        /// Reads the metrological firmware into an .mhx file.
        /// </summary>
        public virtual void GetMeter(string filePath)
        {
            Run(() =>
            {
                // Over Ethernet the read goes through the EthGetMeter hook, whose default is
                // ReadMeter as well.
                if (LinkType == BootInterfaceType.Eth)
                    EthGetMeter(filePath);
                else
                    ReadMeter(filePath);
            });
        }

        public virtual void EnterKey(byte[] key)
        {
            RunOnLink(() =>
            {
                // A refused key shows the text GetErrorText gives for the device's error code.
                if (Request(0x0B, key))
                    Status?.SetMessage(Locale.BaseDevice.OptionActivated, true);
                else
                    Fail(0x0B);
            });
        }

        /// <summary>
        /// Gives a unit without a serial number its number.
        /// </summary>
        public virtual void SetSerial(uint newSerial)
        {
            RunOnLink(() =>
            {
                Status?.SetMessage(Locale.BaseDevice.SerialNumberSetStart, true);
                // The device must also echo the new number as the first four data bytes of its
                // answer; SerialNumber changes only then.
                if (!Request(0x0A, BitConverter.GetBytes(newSerial)) || BitConverter.ToUInt32(_rxBuf, _rxData) != newSerial)
                {
                    Fail(Locale.BaseDevice.SerialNumberSetException);
                    return;
                }
                SerialNumber = newSerial;
                Status?.SetMessage(Locale.BaseDevice.SerialNumberSet, true);
            });
        }

        /// <summary>
        /// Connects, restores the default configuration and resets the device.
        /// </summary>
        public virtual bool ResetCfg()
        {
            if (!Connect())
                return false;
            // Stays false if RunOnLink refuses the step or the request fails.
            var done = false;
            RunOnLink(() =>
            {
                Status?.SetMessage(Locale.BaseDevice.ResetCfgStart, true);
                done = Request(0x0C);
            });
            // The device is reset before the result is reported, whatever the outcome.
            Reset();
            if (done)
                Status?.SetMessage(Locale.BaseDevice.ResetCfgSuccess, true);
            else
                Fail(Locale.BaseDevice.ResetCfgException);
            return done;
        }

        #endregion

        #region Hooks

        /// <summary>
        /// Runs in Auto right after a successful connect.
        /// </summary>
        protected virtual void OnAfterConnectAuto()
        {
        }

        protected virtual void EndWriteMeterFile(string filePath, byte[] meterData, uint fwCrc)
        {
            // By default the saved path, HexName, version and CRC are shown in a dialog.
            Status?.SetDialog($"{Locale.BaseDevice.MeterSaveToFile} {filePath}\r\n" +
                $"{Locale.BaseDevice.MeterIdentificationName}: {HexName}\r\n" +
                $"{Locale.BaseDevice.Version}: {GetMeterFileVersion()}\r\n" +
                $"{Locale.BaseDevice.SumCRC32}: {fwCrc:X8}");
        }

        protected virtual string GetMeterFileVersion()
        {
            // Null until a meter file has been written, because the version is read back from that
            // file.
            return _meterPath == null ? null : this.GetMeterVersion(_meterPath)?.ToString();
        }

        #endregion

        #region Steps

        /// <summary>
        /// Returns failed after an exception; the progress bar is reset on every path, including
        /// success.
        /// </summary>
        T Run<T>(Func<T> action, T failed)
        {
            try
            {
                return action();
            }
            catch (Exception ex)
            {
                Log.Add(ex);
                Fail(ex.Message);
                return failed;
            }
            finally
            {
                Status?.Progress?.Reset();
            }
        }

        void Run(Action action)
        {
            // The true result is dropped; success can only be seen on Operation.
            Run(() => { action(); return true; }, false);
        }

        /// <summary>
        /// Runs a step on the connected link; the USB device is open only during the step.
        /// </summary>
        void RunOnLink(Action action)
        {
            Run(() =>
            {
                if (!_connected)
                {
                    Fail(Locale.BaseDevice.ErrorConnection);
                    return;
                }
                // If the USB device cannot be opened, the step does not run.
                if (LinkType == BootInterfaceType.Usb && !UsbOpen())
                    return;
                try
                {
                    action();
                }
                finally
                {
                    // The USB device is closed even when the step throws; the exception then
                    // reaches Run.
                    if (LinkType == BootInterfaceType.Usb) _usb?.Close();
                }
            });
        }

        /// <summary>
        /// CONNECT, with the password when the device wants one (the empty one first when
        /// SecureNullPasswordFirst), then the checks of the device's answer.
        /// </summary>
        bool SendConnect()
        {
            // Without SecureConnect a single null entry sends CONNECT with no data. With
            // SecureNullPasswordFirst the empty password is tried and then Password; otherwise
            // only Password is tried.
            var passwords = !SecureConnect ? new string[] { null } : SecureNullPasswordFirst ? new[] { "", Password } : new[] { Password };
            var accepted = false;
            foreach (var password in passwords)
            {
                accepted = Request(0x01, password == null ? null : PasswordBytes(password));
                // Only a wrong-password refusal (0x10) moves on to the next password; a timeout or
                // any other refusal ends the tries.
                if (accepted || _rxError != 0x10) break;
            }
            if (!accepted)
            {
                Fail(0x01);
                return false;
            }

            // The answer carries ID, hash and serial as 4 bytes each at data offsets 0, 4 and 8,
            // and the size as 2 bytes at offset 12.
            var id = BitConverter.ToUInt32(_rxBuf, _rxData);
            var hash = BitConverter.ToUInt32(_rxBuf, _rxData + 4);
            var serial = BitConverter.ToUInt32(_rxBuf, _rxData + 8);
            var size = BitConverter.ToUInt16(_rxBuf, _rxData + 12);
            // Over Ethernet IdIP or any ID in IdIPList is accepted; over COM and USB only IdCom.
            var idOk = LinkType == BootInterfaceType.Eth ? id == IdIP || (IdIPList?.Contains(id) ?? false) : id == IdCom;
            if (!idOk)
            {
                Fail(Locale.BaseDevice.InvalidIdConnection);
                return false;
            }
            if (hash != IdHash)
            {
                Fail(Locale.BaseDevice.HashException);
                return false;
            }
            // The size the device reports must be at least HexSize, or the image would not fit.
            if (size < HexSize)
            {
                Fail(Locale.BaseDevice.SizeDetermineFailed);
                return false;
            }
            SerialNumber = serial;
            Status?.SetMessage($"{Locale.BaseDevice.DeviceConnection}: {FullName} {SerialNumberText}", true);
            return true;
        }

        List<int> UsedPages()
        {
            // With HexProtect 8 and HexSize 64 this gives the marked pages among 8 to 63; Math.Max
            // keeps the count from going negative, which Enumerable.Range would reject.
            return Enumerable.Range(HexProtect, Math.Max(0, HexSize - HexProtect)).Where(i => kBytes[i]).ToList();
        }

        void ErasePages()
        {
            // With HexStart 4, HexProtect 8, HexEnd 0 and HexSize 64, pages 8 to 63 are erased, 56
            // in all; HexEnd 0 means up to HexSize.
            int start = Math.Max(HexStart, HexProtect), end = HexEnd > 0 ? HexEnd : HexSize;
            for (int page = start; page < end && Operation.IsRunning(); page++)
            {
                // Erasing a page takes longer, so COM waits for up to 25 reads of an answer.
                if (!Request(0x02, BitConverter.GetBytes((ushort)page), 25))
                {
                    Fail(0x02);
                    return;
                }
                // The device must echo the page number it erased.
                if (BitConverter.ToUInt16(_rxBuf, _rxData) != page)
                {
                    Fail(Locale.BaseDevice.EraseIndexException);
                    return;
                }
                Status?.Progress?.Set((page - start + 1) * 100.0 / (end - start));
            }
        }

        void WritePages()
        {
            var pages = UsedPages();
            for (int n = 0; n < pages.Count && Operation.IsRunning(); n++)
            {
                var offset = pages[n] * 1024;
                // The frame carries the masked address (3 bytes by default) followed by the 1024
                // bytes of the page, 1027 bytes in all.
                var data = Address(offset).Concat(_memory.TakeArray(offset, 1024)).ToArray();
                if (!Request(0x03, data))
                {
                    Fail(0x03);
                    return;
                }
                // The answer must begin with the same address; another address means the page went
                // elsewhere.
                if (!AddressEchoed(offset))
                {
                    Fail(Locale.BaseDevice.InvalidSectorAddressConfirmation);
                    return;
                }
                Status?.Progress?.Set((n + 1) * 100.0 / pages.Count);
            }
        }

        /// <summary>
        /// READ of one KB; the data is then at RxData(_verifyRxShift - 5).
        /// </summary>
        bool ReadPage(int offset)
        {
            // READ asks for 1024 bytes at the masked address.
            if (!Request(0x08, Address(offset).Concat(BitConverter.GetBytes((ushort)1024)).ToArray()))
            {
                Fail(0x08);
                return false;
            }
            if (!AddressEchoed(offset))
            {
                Fail(Locale.BaseDevice.WrongAnswerToCommand);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the metrology area, writes it as .mhx and shows what was saved.
        /// </summary>
        void ReadMeter(string filePath)
        {
            // The same window as erasing, except that it starts at HexProtect, with HexStart
            // ignored.
            int start = HexProtect, end = HexEnd > 0 ? HexEnd : HexSize;
            // One KB of buffer per page, indexed from the window's start.
            var data = new byte[(end - start) * 1024];
            RunOnLink(() =>
            {
                Status?.SetMessage(Locale.BaseDevice.ReadMeterData + "...", true);
                for (int page = start; page < end && Operation.IsRunning(); page++)
                {
                    if (!ReadPage(page * 1024)) return;
                    for (int i = 0; i < 1024; i++)
                        data[(page - start) * 1024 + i] = RxData(_verifyRxShift - 5 + i);
                    Status?.Progress?.Set((page - start + 1) * 100.0 / (end - start));
                }
            });
            // A failed or refused read has cancelled the operation, so no partial file is written.
            if (!Operation.IsRunning()) return;
            // Records are addressed from the window's byte start, start * 1024.
            WriteMeterFile(filePath, start * 1024, data);
            _meterPath = filePath;
            Status?.ClearMessage();
            EndWriteMeterFile(filePath, data, Crc32(data));
        }

        /// <summary>
        /// Motorola S-records: the header with the device ID and version 00000000, 16-byte S3
        /// records (pages of 0xFF left out), the terminator.
        /// </summary>
        void WriteMeterFile(string filePath, int address, byte[] data)
        {
            // The S0 data is the firmware ID as big-endian bytes, followed by fixed bytes.
            var lines = new List<string> { SRecord("S0", BitConverter.GetBytes(IdFirmware).Reverse().Concat(new byte[] { 0x45, 0x53, 0, 0, 0, 0 })) };
            for (int page = 0; page < data.Length; page += 1024)
            {
                // A page that is all 0xFF is left out of the file.
                if (data.Skip(page).Take(1024).All(x => x == 0xFF)) continue;
                // Each page gives 64 records of 16 bytes; the length bound stops the last record
                // at the end of the data.
                for (int i = page; i < page + 1024 && i < data.Length; i += 16)
                {
                    // A 4-byte big-endian address: base 8192 plus i 16 writes 00002010.
                    var record = BitConverter.GetBytes((uint)(address + i)).Reverse().Concat(data.Skip(i).Take(16));
                    lines.Add(SRecord("S3", record));
                }
            }
            // A fixed end record with address 0.
            lines.Add("S70500000000FA");
            File.WriteAllLines(filePath, lines, Encoding.ASCII);
        }

        static string SRecord(string type, IEnumerable<byte> bytes)
        {
            var body = bytes.ToArray();
            var count = (byte)(body.Length + 1);
            // The checksum is the ones' complement of the low byte of count plus address and data:
            // for the end record, count 5 and four zero bytes sum to 5, and ~5 gives FA.
            var sum = body.Aggregate(count, (s, b) => (byte)(s + b));
            return type + count.ToString("X2") + string.Concat(body.Select(b => b.ToString("X2"))) + ((byte)~sum).ToString("X2");
        }

        /// <summary>CRC-32 (IEEE 802.3).</summary>
        static uint Crc32(byte[] data)
        {
            // The reflected polynomial, an all-ones start and a final inversion; empty data gives
            // 0.
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }

        #endregion
    }
}
