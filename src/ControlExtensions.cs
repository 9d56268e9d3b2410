/*
 * WinForms helpers that send Win32 messages to a control's window. One sets a cue banner, the
 * placeholder text a text box shows while empty. The other two switch redrawing off and back on
 * around bulk updates and are meant to be used as a pair. Both of the redraw helpers do nothing
 * before the control's handle exists.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RenraZo.Usb;

namespace PelroLia
{
    public static class ControlExtensions
    {
        private const UInt32 ECM_FIRST = 0x1500;       // Edit control messages
        private const UInt32 EM_SETCUEBANNER = ECM_FIRST + 1;     // Set the cue banner with the lParam = LPCWSTR
        private const Int32 WM_SETREDRAW = 11;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        public static void SetCueBanner(this TextBox textBox, String watermarkText)
        {
            NativeMethods.SendMessage(textBox.Handle, EM_SETCUEBANNER, IntPtr.Zero, watermarkText);
        }

        public static void SuspendDrawing(this Control control)
        {
            if (!control.IsHandleCreated)
            {
                return;
            }

            // WM_SETREDRAW with wParam 0 stops the window from repainting until a later call
            // passes 1.
            ControlExtensions.SendMessage(control.Handle, WM_SETREDRAW, new IntPtr(0), new IntPtr(0));
        }

        public static void ResumeDrawing(this Control control)
        {
            if (!control.IsHandleCreated)
            {
                return;
            }

            ControlExtensions.SendMessage(control.Handle, WM_SETREDRAW, new IntPtr(1), new IntPtr(0));
            // Refresh repaints at once, because changes made while redrawing was off were never
            // drawn.
            control.Refresh();
        }
    }
}
