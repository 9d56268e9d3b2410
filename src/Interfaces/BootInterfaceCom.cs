using static PelroLia.LocaleBase;

namespace PelroLia.Interfaces
{
    public class BootInterfaceCom : BootInterfaceBase
    {
        public BootInterfaceCom(IStatus status, IOperation operation) : base(Locale.Default.ComPort, status, operation)
        {
        }

        public override BootInterfaceType Type => BootInterfaceType.Com;

        /// <summary>n of "COMn"</summary>
        public int PortNumber { get; set; }

        /// <summary>Baud rate of the application protocol, before the bootloader starts</summary>
        public int Speed { get; set; }

        /// <summary>Bus address of the device</summary>
        public int Address { get; set; }

        public string PortName => "COM" + PortNumber;
    }
}
