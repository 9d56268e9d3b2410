/*
 * Sorts what a device reports into three lists by message type, all under one lock, and keeps the
 * latest message of each kind in a property. Progress is not locked and goes straight to a test
 * callback, so a test can act, for example cancel, at a chosen value.
 */
using System;
using System.Collections.Generic;

namespace PelroLia.Tests
{
    /// <summary>
    /// Keeps what a device reports, in order; a test can act on progress (to cancel mid-way).
    /// </summary>
    public sealed class RecordingStatus : IStatus, IProgress
    {
        readonly object _lock = new object();
        public readonly List<string> Messages = new List<string>();
        public readonly List<string> Errors = new List<string>();
        public readonly List<string> Dialogs = new List<string>();
        public Action<int> OnProgress;

        public IProgress Progress => this;
        public int ProgressValue { get; private set; }
        public string Message { get; private set; }
        public string ErrorMessage { get; private set; }
        public string DialogMessage { get; private set; }
        public string MessageSuffix { get; set; }

        public void Set(double value)
        {
            // The cast truncates toward zero, so a reported 99.9 becomes 99 before the callback
            // sees it.
            ProgressValue = (int)value;
            OnProgress?.Invoke(ProgressValue);
        }

        public void Reset() => ProgressValue = 0;

        public void SetMessage(string message, StatusMessageType type, bool writeToLog = true)
        {
            lock (_lock)
            {
                // Errors and dialogs are kept even when empty, while an empty or null default
                // message is dropped, so Messages holds only text.
                if (type == StatusMessageType.Error) Errors.Add(ErrorMessage = message);
                else if (type == StatusMessageType.Dialog) Dialogs.Add(DialogMessage = message);
                else if (!string.IsNullOrEmpty(message)) Messages.Add(Message = message);
            }
        }

        /// <summary>
        /// The exception and the log flag are ignored; every overload funnels into one method and
        /// fills the same lists.
        /// </summary>
        public void SetMessage(string message, Exception exception, StatusMessageType type) => SetMessage(message, type);
        public void SetMessage(string message, bool writeToLog = true) => SetMessage(message, StatusMessageType.Default);
        public void SetError(string message) => SetMessage(message, StatusMessageType.Error);
        public void SetError(string message, Exception exception) => SetMessage(message, StatusMessageType.Error);
        public void SetDialog(string message) => SetMessage(message, StatusMessageType.Dialog);
        /// <summary>
        /// Only Message is cleared; the lists keep their history.
        /// </summary>
        public void ClearMessage() => Message = "";
    }
}
