/*
 * Drives a COM-only Enmv device through BaseDevice while tracking in _isConnected whether a
 * connection is held, and the firmware reader receives that flag. Connect records the result of
 * base.Connect. Auto, ResetCfg and Reset always clear the flag when they finish, while the other
 * operations clear it only when they throw. The automatic sequence checks the file, connects,
 * builds the memory image and refuses images that touch the protected sector. It then erases,
 * programs, optionally verifies and resets.
 */
using System.IO;
using System.IO.Ports;
using PelroLia.Devices.Firmwares;
using PelroLia.Interfaces;
using PelroLia.Properties;

namespace PelroLia.Devices
{
    public class Enmv1_3R : BaseDevice
    {
        /// <summary>
        /// Id1 is passed only to the firmware reader, while Id3R becomes the device ID.
        /// </summary>
        private const uint Id1 = 0x405DFF00;
        private const uint Id3R = 0xF1030300;
        private const int HexSize3R = 0x100;
        private const int HexProtect3R = 0x4;
        private const int HexStart3R = 0x4;
        private const int HexEnd3R = 0x40;

        private bool _isConnected = false;

        public Enmv1_3R()
        {
            GroupName = LocaleBase.Locale.Devices.EnmvGroup;
            Name = LocaleBase.Locale.Devices.Enmv1_4_3R;
            Interfaces = BootInterfaceType.Com;
            AvailiableExtendedOperations = ExtendedOperations.GetMeter | ExtendedOperations.EnterKey;
            ID = Id3R;
            HexSize = HexSize3R;
            HexProtect = HexProtect3R;
            HexStart = HexStart3R;
            HexEnd = HexEnd3R;
            FirmwareServerName = "frm_enmv3R";
            UniqueFirmwareReader = true;
        }

        public override bool Auto(string filePath, bool skipVerify)
        {
            // The finally clears the flag whether DoAuto returns or throws. This matters because
            // the missing-file and failed-connect exits return without calling Reset.
            try { return DoAuto(filePath, skipVerify); }
            finally { _isConnected = false; }
        }

        private bool DoAuto(string filePath, bool skipVerify)
        {
            if (!File.Exists(filePath))
            {
                Status.SetError(LocaleBase.Locale.BaseDevice.FileNotFound);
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
            //запрет на запись в сектор защиты от случайной записи
            for (int i = 0; i < HexProtect; i++)
            {
                // With HexProtect 4 this checks kBytes[0] to kBytes[3]. Any set flag means the
                // image writes the protected sector, so the run stops before Erase.
                if (kBytes[i])
                {
                    Status.SetError(LocaleBase.Locale.BaseDevice.TrySafeSectorWrite);
                    Reset();
                    return false;
                }
            }
            // Each step runs only while Operation is still running, so a cancel during one step
            // skips the rest. Reset runs regardless, and true is returned only if nothing
            // cancelled.
            if (Operation.IsRunning()) Erase();
            if (Operation.IsRunning()) Program(filePath);
            if (Operation.IsRunning() && !skipVerify) Verify(filePath);
            Reset();
            if (Operation.IsRunning())
            {
                Status.SetMessage(LocaleBase.Locale.MainForm.SuccessAllOperations, true);
                return true;
            }
            return false;
        }

        public override bool Connect()
        {
            try
            {
                _isConnected = base.Connect();
            }
            catch
            {
                _isConnected = false;
                throw;
            }
            return _isConnected;
        }

        public override bool ResetCfg()
        {
            try { return base.ResetCfg(); }
            finally { _isConnected = false; }
        }

        public override void Erase()
        {
            try { base.Erase(); }
            catch { _isConnected = false; throw; }
        }

        public override void Program(string filePath)
        {
            try { base.Program(filePath); }
            catch { _isConnected = false; throw; }
        }

        public override void Verify(string filePath)
        {
            try { base.Verify(filePath); }
            catch { _isConnected = false; throw; }
        }

        public override void Reset()
        {
            try { base.Reset(); }
            finally { _isConnected = false; }
        }

        public override void GetMeter(string filePath)
        {
            try { base.GetMeter(filePath); }
            catch { _isConnected = false; throw; }
        }

        public override void EnterKey(byte[] key)
        {
            try { base.EnterKey(key); }
            catch { _isConnected = false; throw; }
        }

        public override void SetSerial(uint newSerial)
        {
            try { base.SetSerial(newSerial); }
            catch { _isConnected = false; throw; }
        }

        protected override void PreresetCom(bool secureConnect)
        {
            ComClose();
            // Parity.None is set between closing and reopening, so the reopened port uses no
            // parity whatever it had before.
            _sp.Parity = Parity.None;
            ComOpen(115200, 100);
        }

        public override FirmwareReader GetFirmwareReader()
        {
            // The reader gets Id1 alongside IdFirmware, Find3R set, and the current connection
            // flag.
            return new EnmvFirmwareReader(IdFirmware, Id1, HexSize, HexProtect) { Find3R = true, IsConnected = _isConnected };
        }
    }
}
