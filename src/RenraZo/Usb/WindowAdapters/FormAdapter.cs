/*
 * Wraps a WinForms Form as an IWindow. It exposes the form's handle and re-raises the form's
 * HandleCreated and HandleDestroyed events with the adapter as sender. A null form throws at
 * construction.
 */
using System;
using WinForms = System.Windows.Forms;

namespace RenraZo.Usb.WindowAdapters
{
    internal class FormAdapter : IWindow
    {
        private WinForms.Form _form;

        public FormAdapter(WinForms.Form form)
        {
            _form = form ?? throw new ArgumentNullException("form");

            // These subscriptions are made once and never removed, so the form keeps the adapter
            // reachable for as long as the form exists.
            _form.HandleCreated += (s, e) => HandleCreated?.Invoke(this, EventArgs.Empty);
            _form.HandleDestroyed += (s, e) => HandleDestroyed?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler HandleCreated;

        public event EventHandler HandleDestroyed;

        public Boolean IsHandleCreated
        {
            get { return _form.IsHandleCreated; }
        }

        public IntPtr Handle
        {
            get { return _form.Handle; }
        }
    }
}
