/*
 * Exception that carries the BaseDevice it concerns, so a handler can tell which device failed;
 * its constructors follow Exception's message and inner-exception overloads and also set Device.
 */
using System;

using PelroLia.Devices;

namespace PelroLia.ViewModels
{
    class BaseDeviceException : Exception
    {
        #region Properties

        /// <summary>
        /// Only this class or subclasses can set Device, so it stays as given at construction
        /// unless a subclass changes it.
        /// </summary>
        public BaseDevice Device { get; protected set; }

        #endregion


        #region Constructors

        /// <summary>
        /// Leaves Device null; handlers reading Device must allow for that.
        /// </summary>
        public BaseDeviceException()
        { }

        public BaseDeviceException(BaseDevice device)
        {
            Device = device;
        }

        public BaseDeviceException(BaseDevice device, string message)
            : base(message)
        {
            Device = device;
        }

        public BaseDeviceException(BaseDevice device, string message, Exception innerException)
            : base(message, innerException)
        {
            Device = device;
        }

        #endregion
    }
}
