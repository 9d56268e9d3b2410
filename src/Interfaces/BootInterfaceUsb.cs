namespace PelroLia.Interfaces
{
    public class BootInterfaceUsb : BootInterfaceBase
    {
        public BootInterfaceUsb(IStatus status, IOperation operation) : base(status, operation)
        {
        }

        public override BootInterfaceType Type => BootInterfaceType.Usb;

        public override string Name => "USB";

        /// <summary>
        /// HID path of the chosen device; null when none is chosen.
        /// </summary>
        public string CurrentPath { get; set; }
    }
}
