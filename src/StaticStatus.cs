/*
 * Keeps program-wide status in static fields: a status message, an exception message, a dialog
 * message and a progress percentage. Each setter stores the value first and then raises its
 * matching static event with a null sender, so handlers read the new value through the getter.
 * Handlers run synchronously on the thread that set the value. A manual reset event, created
 * signaled, is shared for callers to wait on.
 */
using System;

namespace PelroLia
{
    public static class StaticStatus
    {
        private static string _message;
        private static string _exceptionMessage;
        private static string _dialogMessage;

        public static event EventHandler MessageChanged;
        public static event EventHandler ExceptionMessageChanged;
        public static event EventHandler DialogMessageChanged;

        public static string DialogMessage
        {
            get => _dialogMessage;
            set
            {
                _dialogMessage = value;
                OnDialogMessageChanged();
            }
        }

        public static string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnMessageChanged();
            }
        }

        public static string ExceptionMessage
        {
            get => _exceptionMessage;
            set
            {
                _exceptionMessage = value;
                OnExceptionMessageChanged();
                // Null, empty or whitespace text still raises the event but is not written to the
                // log.
                if (!string.IsNullOrWhiteSpace(value))
                    Log.Add(value);
            }
        }

        private static double _progressValue;

        public static event EventHandler ProgressValueChanged;

        public static double ProgressValue
        {
            get => _progressValue;
            set
            {
                // Only the top is clamped: 150 is stored as 100, while -5 stays -5.
                _progressValue = (value) > 100 ? 100 : value;
                OnProgressValueChanged();
            }
        }

        private static void OnProgressValueChanged()
        {
            ProgressValueChanged?.Invoke(null, null);
        }

        private static void OnMessageChanged()
        {
            MessageChanged?.Invoke(null, EventArgs.Empty);
        }

        private static void OnExceptionMessageChanged()
        {
            ExceptionMessageChanged?.Invoke(null, EventArgs.Empty);
        }

        private static void OnDialogMessageChanged()
        {
            DialogMessageChanged?.Invoke(null, EventArgs.Empty);
        }

        public static System.Threading.ManualResetEvent MainEvent = new System.Threading.ManualResetEvent(true);


    }
}
