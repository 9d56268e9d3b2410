namespace PelroLia.Interfaces
{
    /// <summary>
    /// A link to a bootloader. The main window uses the three shared instances, which carry its
    /// status and operation; Discovery creates its own links with their own status.
    /// </summary>
    public abstract class BootInterfaceBase
    {
        public static BootInterfaceCom Com { get; private set; }
        public static BootInterfaceEth Eth { get; private set; }
        public static BootInterfaceUsb Usb { get; private set; }

        /// <summary>
        /// Creates the shared links of the main window.
        /// </summary>
        public static void InitStaticInterfaces(IStatus status, IOperation operation)
        {
            Com = new BootInterfaceCom(status, operation);
            Eth = new BootInterfaceEth(status, operation);
            Usb = new BootInterfaceUsb(status, operation);
        }

        protected BootInterfaceBase(string name, IStatus status, IOperation operation)
        {
            Name = name;
            Status = status;
            Operation = operation;
        }

        public abstract BootInterfaceType Type { get; }

        /// <summary>
        /// Shown in the interface list. One property of the base class, so that a list binding
        /// reads it from every kind of link.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Where the device reports messages, errors and progress; may be null.
        /// </summary>
        public IStatus Status { get; }

        public IOperation Operation { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
