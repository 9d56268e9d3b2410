namespace PelroLia.Interfaces
{
    public class BootInterfaceUsb : BootInterfaceBase
    {
        public BootInterfaceUsb(IStatus status, IOperation operation) : base("USB", status, operation)
        {
        }

        public override BootInterfaceType Type => BootInterfaceType.Usb;

        /// <summary>
        /// HID path of the chosen device; null when none is chosen.
        /// </summary>
        public string CurrentPath { get; set; }
    }
}
