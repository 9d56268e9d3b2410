/*
 * Two Enmi4ME variants share a base class that adds an optional display-off command and a
 * pre-programming step to BaseDevice. After an automatic connect with TurnOffDisplay set, one
 * command goes out over the active interface (COM, USB or Ethernet), and any failure of that
 * command is ignored. Before programming, every interface sends the same 12-byte payload of start
 * address, end address and set-flag count, and cancels the operation when no reply comes. The
 * subclasses differ in ID, PID and firmware name, and the X4 also widens the image and changes the
 * shift settings.
 */
using System;
using System.IO;
using System.Linq;
using PelroLia.Interfaces;
using PelroLia.Properties;

namespace PelroLia.Devices
{
    public abstract class Enmi4MEBase : BaseDevice
    {
        public bool TurnOffDisplay { get; set; }
        
        public Enmi4MEBase()
        {
            GroupName = LocaleBase.Locale.Devices.EnmiGroup;
            Interfaces = BootInterfaceType.All;
            HexSize = 0x2800;
            HexProtect = 0x0;
            HexStart = 0x0;
        }

        /// <summary>
        /// The base connect step runs first. Interface types other than Com, Usb and Eth send
        /// nothing, and the empty catch keeps any exception from the senders inside this method.
        /// </summary>
        protected override void OnAfterConnectAuto()
        {
            base.OnAfterConnectAuto();

            if (!TurnOffDisplay) return;
            try
            {
                switch (_interface.Type)
                {
                    case BootInterfaceType.Com:
                        TurnOffDisplayCom();
                        break;
                    case BootInterfaceType.Usb:
                        TurnOffDisplayUsb();
                        break;
                    case BootInterfaceType.Eth:
                        TurnOffDisplayEth();
                        break;
                }
            }
            catch {/*ignore*/}
        }

        private void TurnOffDisplayCom()
        {
            _txBuf.FillTxBytes(0x48, 0x6A, 0x0D);
            // Five bytes are sent from the buffer. The loop below polls ComRx up to ten times and
            // stops at the first successful read, and its result is not checked.
            _txLen = 5;
            ComTx(false);
            bool ok = false;
            for (int i = 0; i < 10 && !ok; ok = ComRx(), i++) ;
        }

        private void TurnOffDisplayUsb()
        {
            // The USB handle is opened and closed within this call, and if Open fails the command
            // is skipped without a message.
            if (!_usb.Open()) return;
            int size = _txBuf.FillTxBytes(0x48, 0x6A, 0x0D);
            _usb.WriteRAW(_txBuf, size);
            UsbRx(true, false);
            _usb.ResetReadTimeout();
            _usb.Close();
        }

        private void TurnOffDisplayEth()
        {
            var cmd = UdpBootCmd.Create(IdIP, 0x0D, new byte[0], UseWorkId);
            cmd.CopyTo(_txBuf, 0);
            for (int i = 0; i < 3; i++)
            {
                UdpTx();
                // There are up to three sends, each followed by UdpRx(2000), and the loop stops at
                // the first reply.
                if (UdpRx(2000)) break;
            }
        }

        protected override void UsbOnBeforeProgram()
        {
            // The end address is HexEnd when it is positive and otherwise HexSize, so for
            // Enmi4MEX2 with HexEnd 0 it is 0x2800. The length is the number of set flags among
            // the first HexSize entries of kBytes, so an image touching 3 of them sends 3.
            int addr = (HexEnd > 0) ? HexEnd : HexSize;
            int addrStart = HexStart;
            int length = kBytes.Take(HexSize).Count(x => x);

            // Payload layout: start address in bytes 0–3, end in 4–7 and length in 8–11, each
            // written by BitConverter in the machine's byte order.
            var data = new byte[12];
            BitConverter.GetBytes(addrStart).CopyTo(data, 0);
            BitConverter.GetBytes(addr).CopyTo(data, 4);
            BitConverter.GetBytes(length).CopyTo(data, 8);
            int size = _txBuf.FillTxBytes(0x48, 0x6A, 0x5, data);
            Status.SetMessage("Отправка размера прошивки...", true);
            _usb.WriteRAW(_txBuf, size);
            if (!UsbRx(true, true))
                Operation.Cancel();
        }

        protected override void ComOnBeforeProgram()
        {
            int addr = (HexEnd > 0) ? HexEnd : HexSize;
            int addrStart = HexStart;
            int length = kBytes.Take(HexSize).Count(x => x);

            var data = new byte[12];
            BitConverter.GetBytes(addrStart).CopyTo(data, 0);
            BitConverter.GetBytes(addr).CopyTo(data, 4);
            BitConverter.GetBytes(length).CopyTo(data, 8);
            int size = _txBuf.FillTxBytes(0x48, 0x6A, 0x5, data);
            Status.SetMessage("Отправка размера прошивки...", true);
            _txLen = size;
            ComTx(true);
            if (!ComRx())
                Operation.Cancel();
        }

        protected override void EthOnBeforeProgram()
        {
            int addr = (HexEnd > 0) ? HexEnd : HexSize;
            int addrStart = HexStart;
            int length = kBytes.Take(HexSize).Count(x => x);

            var data = new byte[12];
            BitConverter.GetBytes(addrStart).CopyTo(data, 0);
            BitConverter.GetBytes(addr).CopyTo(data, 4);
            BitConverter.GetBytes(length).CopyTo(data, 8);
            var cmd = UdpBootCmd.Create(IdIP, 0x05, data, UseWorkId);
            cmd.CopyTo(_txBuf, 0);
            Status.SetMessage("Отправка размера прошивки...", true);

            bool ok = false;
            // Each pass sends once and then waits. After three unanswered sends, ok is still false
            // and the operation is cancelled.
            for (int i = 0; i < 3 && !ok; ok = UdpRx(2000), i++)
                UdpTx();
            if (!ok)
                Operation.Cancel();
        }
    }

    public class Enmi4MEX2 : Enmi4MEBase
    {
        public Enmi4MEX2()
        {
            Name = LocaleBase.Locale.Devices.Enmi4MEX2;
            ID = 0x4530400E;
            PID = 0xE401;
            FirmwareServerName = "frm_enmi4me_2";
            EthResetFindIP = true;
        }
    }

    public class Enmi4MEX4 : Enmi4MEBase
    {
        public Enmi4MEX4() : base()
        {
            Name = LocaleBase.Locale.Devices.Enmi4MEX4;
            ID = 0x45308000;
            PID = 0xE402;
            // HexSize here spans the whole kBytes map, so the length field counts every set flag.
            // The overrides below supply an all-bits mask and a four-byte length to BaseDevice.
            HexSize = kBytesCount;
            _verifyRxShift = 9;
            FirmwareServerName = "frm_enmi4me_4";
        }

        protected override uint GetShiftMask() => uint.MaxValue;
        protected override int GetShiftBytesLength() => 4;
    }
}
