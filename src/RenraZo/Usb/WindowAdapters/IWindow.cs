using System;

namespace RenraZo.Usb.WindowAdapters
{
    /// <summary>
    /// Interface implementing methods and events of UI controls complementing standard ones
    /// </summary>
    internal interface IWindow
    {
        /// <summary>
        /// Occurs when a handle is created for the control
        /// </summary>
        event EventHandler HandleCreated;

        /// <summary>
        /// Occurs when the control's handle is in the process of being destroyed
        /// </summary>
        event EventHandler HandleDestroyed;

        /// <summary>
        /// Gets a value indicating whether the control has been created
        /// </summary>
        bool IsHandleCreated { get; }

        /// <summary>
        /// Gets the window handle that the control is bound to
        /// </summary>
        IntPtr Handle { get; }
    }
}
