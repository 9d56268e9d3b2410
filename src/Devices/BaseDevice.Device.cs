/*
 * Device definitions that the shared BaseDevice code works from. Each constructor sets a device's
 * group and display names, boot interfaces, IDs, image size HexSize (the helpers allocate HexSize
 * × 1024 bytes), the HexProtect area and the server name used for firmware links. ENLZ and
 * Enmv1_24 supply their own firmware readers. Enmi5 adds a COM handshake and a second NAND stage
 * after the base program and erase steps. Enmv1_24 tracks a connection flag that its reader uses,
 * and Enks2BKV and Ecit replace the meter-file result with a fixed dialog.
 */
using System;
using PelroLia.Interfaces;
using static PelroLia.LocaleBase;

namespace PelroLia.Devices
{
    /// <summary>
    /// HexProtect 128/4 evaluates to 32, a quarter of the 128-unit image.
    /// </summary>
    public class ITS : BaseDevice
    {
        public ITS()
        {
            GroupName = Locale.Devices.OtherGroup;
            Name = Locale.Devices.ITS;
            Interfaces = BootInterfaceType.Com;
            ID = 0x41000001;
            HexSize = 128;
            HexProtect = 128/4;
            FirmwareServerName = "frm_its";
            HexName = "its.mhx";
        }
    }


    /// <summary>
    /// No FirmwareServerName is assigned, so GetFirmwareLink uses the BaseDevice value for that
    /// property.
    /// </summary>
    public class ESX231 : BaseDevice
    {
        public ESX231()
        {
            GroupName = Locale.Devices.OtherGroup;
            Name = Locale.Devices.ESX231;
            Interfaces = BootInterfaceType.Com;
            ID = 0x41000002;
            HexSize = 128;
            HexProtect = 128/4;
            HexName = "esx.mhx";
        }
    }

    public class AT : BaseDevice
    {
        public AT()
        {
            GroupName = Locale.Devices.OtherGroup;
            Name = Locale.Devices.AT;
            // Com | Usb, so GetFirstInterface returns Usb for this device.
            Interfaces = BootInterfaceType.Com | BootInterfaceType.Usb;
            ID = 0x427A0001;
            HexSize = 512;
            HexProtect = 128/4;
            PID = 0x100A;
            HexName = "at.mhx";
        }
    }

    /// <summary>
    /// FullName and UpdateName are built from GroupName and Name, so those two must be assigned
    /// first.
    /// </summary>
    public class Pmu31D : BasePMUDevice
    {
        public Pmu31D()
        {
            GroupName = Locale.Devices.Enip2PMUGroup;
            Name = Locale.Devices.Pmu31D;
            FullName = GroupName + " " + Name;
            UpdateName = GroupName + " " + Name;
            AvailiableExtendedOperations = ExtendedOperations.GetMeter;
            // Eth only, so GetFirstInterface returns Eth.
            Interfaces = BootInterfaceType.Eth;
            ID = (uint) (0xE427E31D);
            HexSize = 1024;
            HexProtect = 64;
            IsMiklaVersion = true;
            FirmwareServerName = "frm_pmu_d";
            FtpAvailable = true;
        }
    }


    /// <summary>
    /// Same settings as Pmu31D except for the ID, a 512 image size and its server name.
    /// </summary>
    public class Pmu31A : BasePMUDevice
    {
        public Pmu31A()
        {
            GroupName = Locale.Devices.Enip2PMUGroup;
            Name = Locale.Devices.Pmu31A;
            FullName = GroupName + " " + Name;
            UpdateName = GroupName + " " + Name;
            AvailiableExtendedOperations = ExtendedOperations.GetMeter;
            Interfaces = BootInterfaceType.Eth;
            ID = (uint) (0xE427E31A);
            HexSize = 512;
            HexProtect = 64;
            IsMiklaVersion = true;
            FirmwareServerName = "frm_pmu_a";
            FtpAvailable = true;
        }
    }

    public class Enks3MV5 : BaseDevice
    {
        public Enks3MV5()
        {
            GroupName = Locale.Devices.Enks3Group;
            Name = Locale.Devices.Enks3MV5;
            Interfaces = BootInterfaceType.Com | BootInterfaceType.Usb;
            ID = 0x32F4E30E;
            PID = 0xE30E;
            HexSize = 640;
            HexProtect = 64;
            SecureConnect = true;
            DefaultReconnect = true;
            IsMiklaVersion = true;
            FirmwareServerName = "frm_encs3m_v5";
        }
    }


    /// <summary>
    /// Like the other IsMiklaVersion devices, but its firmware reader, below, decodes versions its
    /// own way.
    /// </summary>
    public class ENLZ : BaseDevice
    {
        public ENLZ()
        {
            GroupName = Locale.Devices.ENLZGroup;
            Name = Locale.Devices.ENLZ;
            Interfaces = BootInterfaceType.Com | BootInterfaceType.Usb;
            ID = 0x32F4E301;
            PID = 0xE301;
            HexSize = 512;
            HexProtect = 64;
            IsMiklaVersion = true;
            FirmwareServerName = "frm_enlz";
        }

        /// <summary>
        /// A new ENLZFirmwareReader is made on each call, built from this device's IdFirmware,
        /// HexSize and HexProtect.
        /// </summary>
        public override Devices.Firmwares.FirmwareReader GetFirmwareReader()
        {
            return new Firmwares.ENLZFirmwareReader(IdFirmware, HexSize, HexProtect);
        }
    }

    /// <summary>
    /// Reads .hex files, and IdCom and IdHash share one value. HexProtect is not assigned here, so
    /// the BaseDevice value applies.
    /// </summary>
    public class Enmi5 : BaseDevice
    {
        public Enmi5()
        {
            FirmwareFileFormat = ".hex";
            GroupName = Locale.Devices.EnmiGroup;
            Name = Locale.Devices.Enmi5;
            Interfaces = BootInterfaceType.Com;
            ID = 0xE2431115;
            IdCom = 0x32512256;
            IdHash = 0x32512256;
            HexSize = 512;
            _verifyRxShift = 9;
            FirmwareServerName = "frm_enmi5";
        }

        /// <summary>
        /// After the base start succeeds, sends a 5-byte command and waits for a reply. With no
        /// reply it sets the error, clears the message and cancels the operation, so the caller's
        /// later steps see Operation as not running.
        /// </summary>
        protected override bool ComStart()
        {
            if (!base.ComStart()) return false;

            _txBuf.FillTxBytes(0x48, 0x6A, 0x07);
            _txLen = 5;

            ComTx(false);

            bool response = false;
            // The polling happens in the for header: each pass calls ComRx and stops on the first
            // true or after 10 tries, and the body is empty.
            for (int i = 0; i < 10 && !response; response = ComRx(), i++)
            {
            }

            if (!response)
            {
                Status.SetError(Locale.BaseDevice.FlashTestException);
                Status.ClearMessage();
                Operation.Cancel();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the base programming first. Then, only if the operation is still running and
        /// FirmwareVersionInfo.HasPicture is set, it re-reads the file and streams the records that
        /// follow the FirmwarePicture record to NAND. Data bytes are packed after a 6-byte header
        /// into a payload of up to 512 bytes. A full payload is sent at once; a partial one is
        /// flushed at each ELA record and after the loop. Each send waits for a reply before the
        /// next step.
        /// </summary>
        protected override void ComProgram(string filePath)
        {
            base.ComProgram(filePath);

            if (!Operation.IsRunning()) return;

            if (!FirmwareVersionInfo.HasPicture)
                return;

            Status.SetMessage("Programming NAND Flash...", true);
            Status.Progress?.Reset();

            // The payload starts at byte 6 and bytes 2-3 take the length. Byte 5 is set per step:
            // 0x00 before data, 0x04 for an ELA record and 0x05 for the finishing command.
            _txBuf.FillTxBytes(0x48, 0x6A, 0x04);
            var converter = new HexFile.HexConverter();
            var hexLines = converter.GetHexLines(System.IO.File.ReadAllLines(filePath));

            bool isFindublePictureParts = false;
            int startPictureIndex = 0;
            ushort rxBufPointer = 0;
            // i is one-based, so progress counts from the picture record. For example, a picture
            // record at 100 of 300 lines gives 0/200 on that record and 200/200 on the last.
            for (int i = 1; i <= hexLines.Length; i++)
            {
                var hl = hexLines[i - 1];
                if (hl.RecordType == HexFile.RecordType.FirmwarePicture)
                {
                    // Every FirmwarePicture record restarts the progress base. The picture record
                    // itself matches none of the branches below, so nothing is sent for it.
                    isFindublePictureParts = true;
                    startPictureIndex = i;
                }

                if (!isFindublePictureParts) continue;

                // Nothing is sent for the EndOfFile record. Byte 4 keeps 0x06 for the flush and
                // finishing sends after the loop.
                if (hl.RecordType == HexFile.RecordType.EndOfFile)
                {
                    _txBuf[4] = 0x06;
                }
                else if (hl.RecordType == HexFile.RecordType.Data || hl.RecordType == HexFile.RecordType.ELA)
                {
                    if (hl.RecordType == HexFile.RecordType.Data)
                    {
                        _txBuf[5] = 0x00;
                        var sendPacket = false;
                        // hl[0] is the data byte count, and data starts at hl[4], after the count,
                        // two address bytes and the type byte, as in the Intel HEX record layout.
                        var byteCount = hl[0];
                        for (int j = 0; j < byteCount; j++)
                        {
                            _txBuf[6 + (rxBufPointer++)] = hl[j + 4];

                            if (rxBufPointer >= 512)
                            {
                                // ComTx(true) sets the length field at bytes 2-3 from _txLen, which
                                // is 518 here, so the field reads 514, as in the partial-block sends.
                                _txLen = (ushort) (6 + rxBufPointer);
                                ComTx(true);
                                sendPacket = true;
                                rxBufPointer = 0;
                            }
                        }

                        // A data record that only added bytes to the payload sends nothing, so no
                        // reply is awaited for it. A record that did send falls through to the
                        // shared reply polling below.
                        if (!sendPacket) continue;
                    }

                    // Before the address change, any partial payload is sent with length field
                    // payload + 2 and acknowledged. Then a 6-byte command with byte 5 = 0x04 is
                    // sent, and the shared polling below reads its reply. For example, 100
                    // buffered bytes give length field 102 and _txLen 106.
                    if (hl.RecordType == HexFile.RecordType.ELA)
                    {
                        if (rxBufPointer > 0)
                        {
                            BitConverter.GetBytes((ushort) (rxBufPointer + 2))
                                .CopyTo(_txBuf, 2);
                            _txLen = (ushort) (rxBufPointer + 6);
                            ComTx(true);

                            var response19 = false;
                            for (int j = 0; j < 10 && !response19; response19 = ComRx(), j++)
                            {
                            }

                            if (!response19)
                            {
                                Status.SetError($"{Locale.BaseDevice.ComSendError} ({_comException})");
                                Operation.Cancel();
                                break;
                            }

                            rxBufPointer = 0;
                        }

                        _txBuf[5] = 0x04;
                        BitConverter.GetBytes((ushort) 2).CopyTo(_txBuf, 2);
                        _txLen = 6;

                        ComTx(false);
                    }

                    // A cancel raised during a send ends the loop before any reply is read.
                    if (!Operation.IsRunning()) break;

                    var response = false;
                    for (int j = 0; j < 10 && !response; response = ComRx(), j++)
                    {
                    }

                    if (!response)
                    {
                        Status.SetError($"{Locale.BaseDevice.ComSendError} ({_comException})");
                        Operation.Cancel();
                        break;
                    }

                    Status.SetMessage(
                        $"Programming NAND Flash... {i - startPictureIndex}/{hexLines.Length - startPictureIndex}", false);
                    // Integer percent, for example 50 of 200 records gives 25.
                    Status.Progress?.Set((i - startPictureIndex) * 100 / (hexLines.Length - startPictureIndex));

                    if (!Operation.IsRunning()) break;
                }
            }

            // A cancel anywhere in the loop leaves without the final flush or finishing command.
            if (!Operation.IsRunning())
            {
                Status.ClearMessage();
                Status.Progress?.Reset();
                return;
            }

            // Bytes still buffered after the last record are flushed the same way as at an ELA
            // record.
            if (rxBufPointer > 0)
            {
                BitConverter.GetBytes((ushort) (rxBufPointer + 2)).CopyTo(_txBuf, 2);
                _txLen = (ushort) (rxBufPointer + 6);
                ComTx(true);

                var response = false;
                for (int i = 0; i < 10 && !response; response = ComRx(), i++)
                {
                }

                if (!response)
                {
                    Status.SetError($"{Locale.BaseDevice.ComSendError} ({_comException})");
                    Status.ClearMessage();
                    Operation.Cancel();
                    return;
                }
            }

            // Finishing command with byte 5 = 0x05 and length field 2. A missing reply cancels the
            // operation.
            _txBuf[5] = 0x05;
            BitConverter.GetBytes((ushort) 2).CopyTo(_txBuf, 2);
            _txLen = 6;

            ComTx(false);

            var response0 = false;
            for (int i = 0; i < 10 && !response0; response0 = ComRx(), i++)
            {
            }

            if (!response0)
            {
                Status.SetError($"{Locale.BaseDevice.ComSendError} ({_comException})");
                Status.ClearMessage();
                Operation.Cancel();
                return;
            }

            Status.ClearMessage();
            Status.Progress?.Reset();
        }

        /// <summary>
        /// Main erase first, with a loop driven by the device's replies: each reply gives a
        /// position in byte 5 and a total in byte 6, and the loop runs while the byte counter i is
        /// below the latest total. max starts at 1 so that at least one reply is read. A second
        /// erase command for NAND follows only if nothing cancelled.
        /// </summary>
        protected override void ComErase()
        {
            bool response;
            var max = 1;
            Status.SetMessage("Erasing...", true);
            Status.Progress?.Reset();
            _txBuf.FillTxBytes(0x48, 0x6A, 0x21);
            _txLen = 5;

            ComTx(false);

            int ptr;
            for (byte i = 0; i < max; i++)
            {
                if (!Operation.IsRunning()) break;

                response = false;
                // Up to 25 polls per reply here, against 10 in the other waits of this class.
                for (int ii = 0; ii < 25 && !response; response = ComRx(), ii++)
                {
                }

                if (!response)
                {
                    Status.SetError($"{Locale.BaseDevice.ComSendError} ({_comException})");
                    Operation.Cancel();

                    break;
                }

                ptr = _rxBuf[5];
                max = _rxBuf[6];

                // When byte 2 is 0x03, the progress is set and the loop stops once ptr equals max;
                // for example, ptr 5 of max 10 sets 50% and continues, and ptr 10 of 10 stops.
                // Other replies update progress only when max is above 0.
                if (_rxBuf[2] == 0x03)
                {
                    Status.Progress?.Set((ptr * 100.0) / max);

                    if (ptr != max) continue;

                    break;
                }

                if (max > 0) Status.Progress?.Set((ptr * 100.0) / max);
            }

            Status.ClearMessage();
            Status.Progress?.Reset();

            // A cancel during the first stage skips the NAND erase.
            if (!Operation.IsRunning()) return;

            Status.SetMessage("Erasing NAND Flash...", true);

            _txBuf.FillTxBytes(0x48, 0x6A, 0x05);
            ComTx(false);

            response = false;
            for (int i = 0; i < 10 && !response; response = ComRx(), i++)
            {
            }

            Status.ClearMessage();
            if (!response)
            {
                // Here the raw _comException is the error text, without the ComSendError prefix
                // used elsewhere in this class.
                Status.SetError(_comException);
                Operation.Cancel();
            }
        }
    }

    /// <summary>
    /// DeviceType is declared with new, so it hides the BaseDevice member of that name; ID is set
    /// from it.
    /// </summary>
    public class Esm : BaseDevice
    {
        public new const uint DeviceType = 0x45530101;

        public Esm()
        {
            GroupName = Locale.Devices.EsmGroup;
            Name = Locale.Devices.Esm;
            Interfaces = BootInterfaceType.Com | BootInterfaceType.Usb;
            AvailiableExtendedOperations = ExtendedOperations.GetMeter;
            ID = DeviceType;
            PID = 0x4501;
            HexSize = 1024;
            HexProtect = 64;
            SecureConnect = true;
            Password = "222222";
            FirmwareServerName = "frm_esm";
            EnterKeyDeviceName = "esm";
            HexName = "ESM.mhx";
            FtpAvailable = true;
        }

        /// <summary>
        /// Returns a fixed string rather than anything read from the device.
        /// </summary>
        protected override string GetMeterFileVersion()
        {
            return "1.0.0.0";
        }
    }

    /// <summary>
    /// Holds lists of IP IDs and PIDs where other classes set a single IdIP or PID. It also wraps
    /// most base operations so that _isConnected follows the session.
    /// </summary>
    public class Enmv1_24 : BaseDevice
    {
        public Enmv1_24()
        {
            GroupName = Locale.Devices.EnmvGroup;
            Name = Locale.Devices.Enmv1_24;
            Interfaces = BootInterfaceType.All;
            AvailiableExtendedOperations = ExtendedOperations.GetMeter | ExtendedOperations.EnterKey;
            ID = 0x405DFF00;
            HexSize = 512;
            HexProtect = 64;
            IdIPList = new uint[]
                {
                    0x405D0003,
                    0x405D2400,
                    0x405D0022,
                    0x405D1606,
                    0x405D1603,
                    0x405A8080,
                    0x405A8200,
                    0x405D0803,
                    0x405D1600,
                    0x405D0018,
                    0x405A8000,
                    0x405A8100,
                    0x405D0806,
                    0x405AA448,
                    0x405AA440,
                    0x405AA228,
                    0x405AA220,
                    0x405AA118,
                    0x405AA110
                };
            PIDList = new ushort[]
            {
                0xD240, 0xD163, 0xD166, 0xD022, 0xD820, 0xD880, 0xD803, 0xB160, 0xD018, 0xD810, 0xD800, 0xD603,
                0xD246, 0xD162, 0xD168, 0xD320, 0xD824, 0xD036, 0xD160, 0xD003, 0xD086, 0xA448, 0xA440, 0xA228,
                0xA220, 0xA118, 0xA110
            };
            FirmwareServerName = "frm_enmv1";
            EnterKeyDeviceName = "enmv1";
            UniqueFirmwareReader = true;
        }

        /// <summary>
        /// The file must exist and the device must connect; every path after a successful Connect
        /// ends in Reset. Erase, Program and Verify each run only while the operation is still
        /// running, and Verify is skipped when skipVerify is set. True is returned only if nothing
        /// cancelled, after the success message is shown.
        /// </summary>
        public override bool Auto(string filePath, bool skipVerify)
        {
            if (!System.IO.File.Exists(filePath))
            {
                Status.SetError(Locale.BaseDevice.FileNotFound);
                return false;
            }

            if (!Connect())
                return false;

            if (!CreateMemoryImage(filePath))
            {
                Status.SetError(FirmwareVersion);
                Reset();
                return false;
            }

            // If any of the first HexProtect entries of kBytes is set, the update stops before
            // erasing; with HexProtect 64 that checks kBytes[0] to kBytes[63].
            for (int i = 0; i < HexProtect; i++)
                if (kBytes[i])
                {
                    Status.SetError(Locale.BaseDevice.TrySafeSectorWrite);
                    Reset();
                    return false;
                }

            if (Operation.IsRunning())
                Erase();
            if (Operation.IsRunning())
                Program(filePath);
            if (Operation.IsRunning() && !skipVerify)
                Verify(filePath);

            Reset();
            if (Operation.IsRunning())
            {
                Status.SetMessage(Locale.MainForm.SuccessAllOperations, true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set only by Connect. It is cleared by Reset, by ResetCfg or when a wrapped operation
        /// throws. GetFirmwareReader copies it into the reader, which then stops after the first
        /// image it loads.
        /// </summary>
        private bool _isConnected;

        public override bool Connect()
        {
            try
            {
                // A failed Connect clears the flag and rethrows, so the caller still sees the
                // exception.
                _isConnected = base.Connect();
            }
            catch
            {
                _isConnected = false;
                throw;
            }

            return _isConnected;
        }

        /// <summary>
        /// ResetCfg and Reset clear the flag in finally, so even a successful call leaves the
        /// device counted as disconnected. The other wrappers clear it only when the base call
        /// throws.
        /// </summary>
        public override bool ResetCfg()
        {
            try
            {
                return base.ResetCfg();
            }
            finally
            {
                _isConnected = false;
            }
        }

        public override void Erase()
        {
            try
            {
                base.Erase();
            }
            catch
            {
                _isConnected = false;
                throw;
            }
        }

        public override void Program(string filePath)
        {
            try
            {
                base.Program(filePath);
            }
            catch
            {
                _isConnected = false;
                throw;
            }
        }

        public override void Verify(string filePath)
        {
            try
            {
                base.Verify(filePath);
            }
            catch
            {
                _isConnected = false;
                throw;
            }
        }

        public override void Reset()
        {
            try
            {
                base.Reset();
            }
            finally
            {
                _isConnected = false;
            }
        }

        public override void GetMeter(string filePath)
        {
            try
            {
                base.GetMeter(filePath);
            }
            catch
            {
                _isConnected = false;
                throw;
            }
        }

        public override void EnterKey(byte[] key)
        {
            try
            {
                base.EnterKey(key);
            }
            catch
            {
                _isConnected = false;
                throw;
            }
        }

        public override void SetSerial(uint newSerial)
        {
            try
            {
                base.SetSerial(newSerial);
            }
            catch
            {
                _isConnected = false;
                throw;
            }
        }

        /// <summary>
        /// The reader is created on each call, so it holds the connection flag as it stands at that
        /// moment.
        /// </summary>
        public override Devices.Firmwares.FirmwareReader GetFirmwareReader()
        {
            return new Firmwares.EnmvFirmwareReader(IdFirmware, HexSize, HexProtect) { IsConnected = _isConnected };
        }
    }

    public class Enip2M : BaseEnip2Device
    {
        public Enip2M()
        {
            Name = Locale.Devices.Enip2M;
            Interfaces = BootInterfaceType.All;
            AvailiableExtendedOperations = ExtendedOperations.GetMeter | ExtendedOperations.EnterKey;
            ID = 0x2050E12F;
            // The chained assignment gives IdCom and IdIP the same value. GroupName is not
            // assigned in this constructor.
            IdCom = IdIP = 0x32F2E202;
            PID = 0xE202;
            HexSize = 512;
            HexProtect = 64;
            FirmwareServerName = "frm_enip2m";
            EnterKeyDeviceName = "enip2m";
        }
    }

    public class Enkm3 : BaseDevice
    {
        public Enkm3()
        {
            GroupName = Locale.Devices.EnkmGroup;
            Name = Locale.Devices.Enkm3;
            Interfaces = BootInterfaceType.All;
            ID = 0xF427EC35;
            PID = 0xEC05;
            HexSize = 1024;
            HexProtect = 64;
            IsMiklaVersion = true;
            FirmwareServerName = "frm_enkm35";
            EnterKeyDeviceName = "encm";
        }
    }

    /// <summary>
    /// No FirmwareServerName or PID is set, and Name reuses Locale.Devices.Enks3M.
    /// </summary>
    public class Enks3MV2 : BaseDevice
    {
        public Enks3MV2()
        {
            GroupName = Locale.Devices.Enks3Group;
            Name = Locale.Devices.Enks3M;
            Interfaces = BootInterfaceType.Com | BootInterfaceType.Eth;
            ID = 0x32F4E32B;
            HexSize = 768;
            HexProtect = 64;
            IsMiklaVersion = true;
        }
    }

    public class Enks2BKV : BaseDevice
    {
        public Enks2BKV()
        {
            GroupName = Locale.Devices.Enks2Group;
            Name = Locale.Devices.Enks2BKV;
            Interfaces = BootInterfaceType.Com | BootInterfaceType.Eth;
            AvailiableExtendedOperations = ExtendedOperations.GetMeter;
            EnableResetCfgEthernet = true;
            ID = 0x32F4E2BC;
            HexSize = 512;
            HexProtect = 128;
            IsMiklaVersion = true;
            FirmwareServerName = "frm_encs2";
            EnterKeyDeviceName = "bkv";
            HexName = "enks2bkv.mhx";
        }

        /// <summary>
        /// meterData and fwCrc are not used. The dialog shows filePath, HexName, a fixed version
        /// 1.0 and a fixed checksum built from the table below, and nothing is written to a file
        /// here.
        /// </summary>
        protected override void EndWriteMeterFile(string filePath, byte[] meterData, uint fwCrc)
        {
            byte[] md5 =
            {
                0x4E, 0xC6, 0x38, 0xB5, 0xC5, 0x15, 0x43, 0xDE,
                0x8E, 0xAF, 0x69, 0xA6, 0x99, 0x75, 0x1D, 0x78
            };
            // Each byte is XORed with 0x55 before formatting. The table is a local array rebuilt
            // on each call, so the loop never changes stored data.
            for (int i = 0; i < md5.Length; i++) md5[i] ^= 0x55;

            // Each byte becomes two uppercase hex digits, giving a 32-character string.
            var md5String = string.Join("", System.Linq.Enumerable.Select(md5, x => x.ToString("X2")));
            var message = $"{Locale.BaseDevice.MeterSaveToFile} {filePath}\r\n" +
                          $"{Locale.BaseDevice.MeterIdentificationName}: {HexName}\r\n" +
                          $"{Locale.BaseDevice.Version}: 1.0\r\n" +
                          $"{Locale.BaseDevice.SumMD5}: {md5String}";

            Status.SetDialog(message);
        }
    }

    public class Enmi3 : BaseDevice
    {
        public Enmi3()
        {
            GroupName = Locale.Devices.EnmiGroup;
            Name = Locale.Devices.Enmi3;
            Interfaces = BootInterfaceType.Com;
            ID = 0xE2431113;
            IdCom = 0xE2411234;
            IdHash = 0xE2411234;
            HexSize = 128;
            HexProtect = 6;
            HexStart = 6;
            HexEnd = 128;
            FirmwareServerName = "frm_enmi3";
        }
    }

    /// <summary>
    /// Same settings as Enmi3 except for the ID, HexEnd 116 instead of 128 and its server name.
    /// </summary>
    public class Enmi4 : BaseDevice
    {
        public Enmi4()
        {
            GroupName = Locale.Devices.EnmiGroup;
            Name = Locale.Devices.Enmi4;
            Interfaces = BootInterfaceType.Com;
            ID = 0xE2431114;
            IdCom = 0xE2411234;
            IdHash = 0xE2411234;
            HexSize = 128;
            HexProtect = 6;
            HexStart = 6;
            HexEnd = 116;
            FirmwareServerName = "frm_enmi4";
        }
    }

    public class Enmi7 : BaseDevice
    {
        public Enmi7()
        {
            GroupName = Locale.Devices.EnmiGroup;
            Name = Locale.Devices.Enmi7;
            Interfaces = BootInterfaceType.Com;
            ID = 0xE2431117;
            IdCom = 0xE2411234;
            IdHash = 0xE2411234;
            HexSize = 128;
            HexProtect = 6;
            HexStart = 6;
            HexEnd = 128;
            FirmwareServerName = "frm_enmi7";
        }
    }

    public class Ecit : BaseDevice
    {
        public Ecit()
        {
            GroupName = Locale.Devices.EnbcGroup;
            Name = Locale.Devices.ECIT;
            Interfaces = BootInterfaceType.Eth;
            ID = 0x57012271;
            HexSize = 512;
            HexProtect = 64;
            HexName = "frm_ecit.mhx";

            IsMiklaVersion = true;
            EnableResetCfgEthernet = true;
            FirmwareServerName = "frm_ecit";
        }

        /// <summary>
        /// Reads no data: it calls EthPing(false) 32 times and updates progress after each call. It
        /// then shows the dialog through EndWriteMeterFile with null data and CRC 0. For example,
        /// the eighth call shows 8/32 and 25%.
        /// </summary>
        protected override void EthGetMeter(string filePath)
        {
            Status.SetMessage(Locale.BaseDevice.ReadMeterData + "...", true);

            for (int i = 0; i < 32; i++)
            {
                EthPing(false);
                Status.Progress?.Set((i + 1) * 100.0 / 32);
                Status.SetMessage(
                    $"{Locale.BaseDevice.ReadMeterData}... {i + 1}/32",
                    false);
            }

            Status.ClearMessage();
            Status.Progress?.Reset();

            EndWriteMeterFile(filePath, null, 0);
        }

        /// <summary>
        /// Shows only HexName, GetMeterFileVersion and "-" for the CRC. filePath, meterData and
        /// fwCrc are not used.
        /// </summary>
        protected override void EndWriteMeterFile(string filePath, byte[] meterData, uint fwCrc)
        {
            var message = $"{Locale.BaseDevice.MeterIdentificationName}: {HexName}\r\n" +
                          $"{Locale.BaseDevice.Version}: {GetMeterFileVersion()}\r\n" +
                          $"{Locale.BaseDevice.SumCRC32}: -";

            Status.SetDialog(message);
        }

        protected override string GetMeterFileVersion()
        {
            return "1.0.0.0";
        }
    }
}
