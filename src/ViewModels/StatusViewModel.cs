/*
 * Routes status text to three outputs: a plain message, a timed error banner and a modal dialog.
 * Every SetMessage overload ends in the three-argument one, which adds the prefix, dispatches by
 * type and logs. The error banner is hidden by a background task that waits on a reset event. That
 * event is set when 10 s pass since the latest error, when the error is cleared, when a non-empty
 * plain message arrives, or when HideExceptionMessage is called.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelroLia.ViewModels {
	public class StatusViewModel : ViewModelBase, IStatus {
		private ManualResetEvent _exceptionMessageHandler = new ManualResetEvent(false);
		/// <summary>
		/// Ten seconds, in milliseconds, measured from the most recent error.
		/// </summary>
		private const int ExceptionMessageVisibleTime = 10 * 1000;
		private bool _exceptionMessageVisible;
		private string _message;
		private string _exceptionMessage;
		private string _dialogMessage;
		private readonly ProgressViewModel _progress;
		private readonly Stopwatch _exceptionMessageSW;

		public string Message {
			get => _message;
			private set {
				if (_message != value) {
					_message = value;
					OnPropertyChanged(nameof(Message), false);
				}
			}
		}

		public string ErrorMessage {
			get => _exceptionMessage;
			private set {
				if (_exceptionMessage != value) {
					_exceptionMessage = value;
					OnPropertyChanged(nameof(ErrorMessage), false);
				}
			}
		}


		public bool ErrorMessageVisible {
			get => _exceptionMessageVisible;
			private set {
				if (_exceptionMessageVisible != value) {
					_exceptionMessageVisible = value;
					OnPropertyChanged(nameof(ErrorMessageVisible), false);
				}
			}
		}

		public string DialogMessage {
			get => _dialogMessage;
			private set {
				if (_dialogMessage != value) {
					_dialogMessage = value;
					OnPropertyChanged(nameof(DialogMessage));
				}
			}
		}

		public string MessageSuffix { get; set; }

		public IProgress Progress { get => _progress; }

		public bool ProgressVisible {
			get => _progress.IsVisible;
			set => _progress.IsVisible = value;
		}

		public StatusViewModel(System.ComponentModel.ISynchronizeInvoke sync) : base(sync) {
			_exceptionMessageSW = new Stopwatch();
			_progress = new ProgressViewModel(sync);
		}

		/// <summary>
		/// A non-empty plain message that arrives while an error is visible ends the error display
		/// early.
		/// </summary>
		private void OnMessageChanged() {
			if(_exceptionMessageVisible && !string.IsNullOrWhiteSpace(Message)) {
				_exceptionMessageHandler.Set();
			}

		}

		/// <summary>
		/// If an error arrives while the banner is already showing, the stopwatch restarts and no
		/// second task starts. The running task therefore keeps the banner up for 10 s from the
		/// newest error. An empty error sets the event so that the running task hides the banner.
		/// </summary>
		private void ExceptionMessageChanged() {
			_exceptionMessageSW.Restart();
			_exceptionMessageHandler.Reset();
			if(string.IsNullOrEmpty(ErrorMessage)) {
				_exceptionMessageHandler.Set();
				return;
			}
			// Clearing leaves Message empty, so OnMessageChanged does not signal, and the error
			// just shown is not cancelled.
			ClearMessage();
			if (_exceptionMessageVisible) {
				return;
			}
			ErrorMessageVisible = true;
			var task = new Task(ShowErrorMessage);
			task.Start();
		}

		/// <summary>
		/// Polls every 100 ms. Once 10,000 ms have elapsed it sets the event itself, so the next
		/// WaitOne returns true and the loop exits.
		/// </summary>
		private void ShowErrorMessage() {
			while (!_exceptionMessageHandler.WaitOne(100)) {
				if (_exceptionMessageSW.ElapsedMilliseconds >= ExceptionMessageVisibleTime) {
					_exceptionMessageHandler.Set();
				}
			}
			ErrorMessageVisible = false;
		}

		public void HideExceptionMessage() {
			_exceptionMessageHandler.Set();
		}



		public void SetMessage(string message, StatusMessageType type, bool writeToLog = true) {
			// Dialog text and empty text get no prefix; for example, with suffix "A", "done"
			// becomes "A done".
			if(type != StatusMessageType.Dialog && !string.IsNullOrEmpty(message) && !string.IsNullOrEmpty(MessageSuffix)) {
				message = MessageSuffix + " " + message;
			}
			switch (type) {
				case StatusMessageType.Error:
					ErrorMessage = message;
					ExceptionMessageChanged();
					break;
				case StatusMessageType.Dialog:
					DialogMessage = message;
					// The message box reads the stored DialogMessage, not the local argument.
					Invoke(new Action(ShowDialogMessage));
					break;
				default:
					Message = message;
					OnMessageChanged();
					break;
			}
			// The prefixed text is what gets logged, and empty text is skipped, so ClearMessage
			// adds nothing to the log.
			if (writeToLog && !string.IsNullOrEmpty(message)) {
				Log.Add(message);
			}
		}

		/// <summary>
		/// The message is logged first, then the exception.
		/// </summary>
		public void SetMessage(string message, Exception exception, StatusMessageType type) {
			SetMessage(message, type, true);
			Log.Add(exception);
		}

		public void SetMessage(string message, bool writeToLog = true) {
			SetMessage(message, StatusMessageType.Default, writeToLog);
		}

		public void SetError(string message) {
			SetMessage(message, StatusMessageType.Error, true);
		}

		public void SetError(string message, Exception exception) {
			SetMessage(message, exception, StatusMessageType.Error);
		}

		/// <summary>
		/// Dialog text is never written to the log.
		/// </summary>
		public void SetDialog(string message) {
			SetMessage(message, StatusMessageType.Dialog, false);
		}

		public void ClearMessage() {
			SetMessage("");
		}

		private void ShowDialogMessage() {
			MessageBox.Show(DialogMessage, LocaleBase.Locale.MainForm.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
