/*
 * A modal dialog takes an activation key from a text file (opened or dropped) or from the
 * clipboard (Paste button or Ctrl+V), and turns its hex digits into the Key byte array. Incoming
 * text goes through ParseKey, which either collects hex runs between begin and end lines or,
 * without both markers, strips line breaks and spaces from the whole text. IsKey then requires
 * uppercase hex whose length is a multiple of 32. SetKeyText shows accepted text and enables OK,
 * and OkButtonClick parses the box again into bytes. Joining the clipboard viewer chain keeps
 * Paste enabled only while the clipboard holds a parsable key.
 */
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Drawing;
using PelroLia.Devices;

namespace PelroLia
{
	public class EnterKeyForm : Form
	{
		private const int WM_DRAWCLIPBOARD = 0x0308;
		private const int WM_CHANGECBCHAIN = 0x030D;

		/// <summary>
		/// Separator between a parameter word and its value is any run of characters, possibly
		/// empty, that are not word characters or line breaks, so "tool = x", "tool: x" and "toolx"
		/// all match.
		/// </summary>
		private const string SPACE = "([^\\w\\r\\n]|[\\=\\-]){0,}";
		/// <summary>
		/// These group names are shared by the regexes below and handed to the text box, which
		/// reads groups by these names.
		/// </summary>
		private const string ERROR = "error";
		private const string PARAM = "param";
		private const string VALUE = "value";

		private const string TOOL1 = "pelrolia";
		private const string TOOL2 = "pelrolia";

		private string _keyDevice;
		private string _keyTool;
		private bool _checkSerial;
		private BaseDevice _device;
		/// <summary>
		/// Handle of the next window in the clipboard viewer chain, to which clipboard messages are
		/// forwarded.
		/// </summary>
		private System.IntPtr _nextViewer;

		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private Button okButton;
		private Button cancelButton;
		private Button openKeyButton;
		private EnterKeyTextBox keyTextBox;
		private Label deviceLabel;
		private FlowLayoutPanel flowLayoutPanel1;
		private Label openPathLabel;
		private FlowLayoutPanel attentionLayoutPanel;
		private Label attentionLabel;
		private Button pasteButton;
		private Panel keyBorder;

		/// <summary>
		/// Each OnDrag override forwards its event, the cursor position and the effect to this
		/// helper.
		/// </summary>
		private IDropTargetHelper _ddHelper = (IDropTargetHelper)new DragDropHelper();

		/// <summary>
		/// The match is unanchored, so a '#' anywhere makes ParseKey skip the whole line.
		/// </summary>
		private static Regex _commentReg = new Regex("#.*");

		/// <summary>
		/// Parameter patterns are unanchored and case-insensitive, and the value group takes
		/// everything after the separator.
		/// </summary>
		private static Regex _toolReg = new Regex("(?<param>tool)" + SPACE + "(?<value>.*)", RegexOptions.IgnoreCase);
		private static Regex _deviceReg = new Regex("(?<param>device)" + SPACE + "(?<value>.*)", RegexOptions.IgnoreCase);
		private static Regex _serialReg = new Regex("(?<param>serial)" + SPACE + "(?<value>.*)", RegexOptions.IgnoreCase);
		private static Regex _beginReg = new Regex("(?<param>begin)" + SPACE + "(?<value>.*)", RegexOptions.IgnoreCase);
		private static Regex _endReg = new Regex("(?<param>end)" + SPACE + "(?<value>.*)", RegexOptions.IgnoreCase);
		/// <summary>
		/// Only the first hex run in a line matches, so "AB CD" contributes just "AB".
		/// </summary>
		private static Regex _keyReg = new Regex("(?<value>[a-fA-F0-9]+)");

		/// <summary>
		/// Set only by OkButtonClick before it closes with OK.
		/// </summary>
		public byte[] Key { get; private set; }

		public EnterKeyForm()
		{
			InitializeComponent();

			// настройки парсера
			keyTextBox.HeaderGroupName = PARAM;
			keyTextBox.ValueGroupName = VALUE;
			keyTextBox.ErrorGroupName = ERROR;

			// The text box gets the pattern strings, so its highlighting uses the same patterns as
			// ParseKey.
			keyTextBox.CommentReg = _commentReg.ToString();
			keyTextBox.KeyReg = _keyReg.ToString();
			keyTextBox.ParamRegs = new System.Collections.Generic.List<string>
									{
										_toolReg.ToString(),
										_deviceReg.ToString(),
										_serialReg.ToString(),
										_beginReg.ToString(),
										_endReg.ToString()
									};

			// In a tool line a known tool name is optional and anything after it lands in the
			// error group: "tool pelrolia" leaves the group empty, and "tool other" puts "other"
			// in it.
			keyTextBox.ParamErrorRegs = new System.Collections.Generic.List<string>
									{
										"(?<" + PARAM + ">tool)" + SPACE + "(?<" + VALUE + ">((" + TOOL1 + "|" + TOOL2 + "))?(?<" + ERROR + ">.*))"
									};

			SetLocale();

			// OK stays disabled until SetKeyText accepts a key.
			okButton.Enabled = false;

			pasteButton.Click += PasteButtonClick;
			SetAttentionVisible(false);

			// Joining the clipboard viewer chain makes WM_DRAWCLIPBOARD arrive on each clipboard
			// change; the next viewer in the chain is kept to pass the messages on. The call after
			// it sets the initial Paste state.
			_nextViewer = (System.IntPtr)SetClipboardViewer((int)Handle);
			UpdateClipboard();
		}

		private void PasteButtonClick(object sender, System.EventArgs e)
		{
			openPathLabel.Text = "";
			SetKeyText(Clipboard.GetText());
		}

		/// <summary>
		/// Calls the parameterless constructor first so the controls and parser settings exist,
		/// then adds the device-specific checks.
		/// </summary>
		public EnterKeyForm(BaseDevice selectedDevice) : this()
		{
			_device = selectedDevice;
			deviceLabel.Text = string.Format(LocaleBase.Locale.EnterKey.ConnectedDevice, _device, _device.SerialNumberText);

			// Device lines are highlighted with anything after the device's key name as error, but
			// only when that name is set.
			if (!string.IsNullOrEmpty(_device.EnterKeyDeviceName))
				keyTextBox.ParamErrorRegs.Add("(?<" + PARAM + ">device)\\W{0,}(?<" + VALUE + ">(" + _device.EnterKeyDeviceName + ")?(?<" + ERROR + ">.*))");

			keyTextBox.DeviceSerial = selectedDevice.SerialNumber;
			keyTextBox.SerialReg = _serialReg.ToString();
		}

		/// <summary>
		/// KeyPreview lets the form see Ctrl+V before the child controls. Pasting happens only
		/// while Paste is enabled.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// обрабатываем Ctrl+V
			if (pasteButton.Enabled && e.KeyData == (Keys.Control | Keys.V))
			{
				openPathLabel.Text = "";
				SetKeyText(Clipboard.GetText());
				e.Handled = true;
			}
			
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Rejected text replaces the box content with the localized error message. Accepted text
		/// is shown raw, not in parsed form, and OkButtonClick parses it again.
		/// </summary>
		private void SetKeyText(string text)
		{
			var result = ParseKey(text);
			if (!IsKey(result))
			{
				keyTextBox.Text = LocaleBase.Locale.EnterKey.KeyError;
				keyTextBox.ForeColor = Color.Black;
				okButton.Enabled = false;
				SetAttentionVisible(false);
				return;
			}
			else
			{
				_keyTool = TOOL2;
				// _device is set only by the device constructor.
				_keyDevice = _device.EnterKeyDeviceName;
				_checkSerial = true;

				keyTextBox.Text = text;

				okButton.Enabled = _checkSerial && (_keyTool == TOOL1 || _keyTool == TOOL2) && _keyDevice == _device.EnterKeyDeviceName;
				// The attention panel is shown exactly when OK is enabled.
				SetAttentionVisible(okButton.Enabled);
			}
		}

		private void SetAttentionVisible(bool visible)
		{
			attentionLayoutPanel.Visible = visible;
		}

		private void SetLocale()
		{
			Text = LocaleBase.Locale.EnterKey.Title;
			okButton.Text = LocaleBase.Locale.EnterKey.ApplyKey;
			cancelButton.Text = LocaleBase.Locale.Default.Cancel;
			openKeyButton.Text = LocaleBase.Locale.MainForm.OpenMenuLabel;
			
			attentionLabel.Text = LocaleBase.Locale.EnterKey.AttentionHeader + "\r\n" + LocaleBase.Locale.EnterKey.AttentionLabel;
			pasteButton.Text = LocaleBase.Locale.EnterKey.Paste;
		}

		/// <summary>
		/// Re-parses the displayed text, so the key comes from what the box shows.
		/// </summary>
		private void OkButtonClick(object sender, System.EventArgs e)
		{
			var keyStr = ParseKey(keyTextBox.Text);
			if(!IsKey(keyStr))
			{
				KeyError();
				return;
			}

			// парсим ключ
			int byteCount = keyStr.Length / 2;
			// IsKey guarantees an even length, so each digit pair becomes one byte; for example 32
			// digits starting "A0" give 16 bytes, the first being 0xA0.
			Key = new byte[byteCount];
			for (int i = 0; i < byteCount; i++)
			{
				Key[i] = byte.Parse(keyStr.Substring(i * 2, 2), NumberStyles.HexNumber);
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Empty or whitespace text fails first. Only 0-9 and A-F pass, so lowercase must be
		/// upper-cased by ParseKey beforehand. Lengths 32 and 64 pass, while 31 or 33 fail.
		/// </summary>
		private bool IsKey(string text)
		{
			// текст не пуст?			
			if (string.IsNullOrWhiteSpace(text))
				return false;

			// количество символов кратно 32?
			if ((text.Length % 32) != 0)
				return false;

			// набор: [0-9A-F]
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				
				if (c >= '0' && c <= '9')
					continue;

				if (c >= 'A' && c <= 'F')
					continue;

				return false;
			}

			return true;
		}

		/// <summary>
		/// Splits on CR and LF, dropping empty lines, and tests each line in order against comment,
		/// tool, device, serial, begin and end. An end line stops the scan, so later lines are
		/// ignored.
		/// </summary>
		private static string ParseKey(string text)
		{
			var split = text.Split(new[] { "\r", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
			string keyText = "";

			bool isParam = false;
			bool isEnd = false;

			foreach (var line in split)
			{
				if (_commentReg.IsMatch(line))
					continue;

				if (_toolReg.IsMatch(line))
				{
					var tool = _toolReg.Match(line).Groups[VALUE].Value.Trim();
				}
				else if (_deviceReg.IsMatch(line))
				{
					var device = _deviceReg.Match(line).Groups[VALUE].Value.Trim();
				}
				else if (_serialReg.IsMatch(line))
				{
					var serialStr = _serialReg.Match(line).Groups[VALUE].Value.Trim();
				}
				else if (_beginReg.IsMatch(line))
				{
					var begin = _beginReg.Match(line).Groups[VALUE].Value.Trim();
					isParam = true;
				}
				else if (_endReg.IsMatch(line))
				{
					isEnd = true;
					break;
				}
				else
				{
					// Hex is collected only after a begin line has been seen.
					if (!isParam)
						continue;

					if (!_keyReg.IsMatch(line))
						continue;

					var key = _keyReg.Match(line).Groups[VALUE].Value;
					keyText += key;
				}
			}

			// Without begin or end lines the whole text is the key: "ab cd" becomes "ABCD". With
			// an end but no begin, keyText stays empty and IsKey rejects it.
			if (!isParam && !isEnd)
				return text.ToUpper().Replace("\r", "").Replace("\n", "").Replace(" ", "");
			else
				return keyText.ToUpper();
		}

		private void KeyError()
		{
			MessageBox.Show(this, LocaleBase.Locale.EnterKey.KeyError, LocaleBase.Locale.Default.Error + "!", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void OpenKeyButtonClick(object sender, System.EventArgs e)
		{
			//диалоговое окно для выбора файла с ключом
			using (var fd = new OpenFileDialog
			{
				Title = LocaleBase.Locale.MainForm.OpenMenuLabel,
				Filter = "Текстовый файл (*.txt)|*.txt"
			})
			{
				//если пользователь выбрал файл, пытаемся открыть его
				if (fd.ShowDialog(this) != DialogResult.OK)
					return;

				// Runs only when the user confirms a file in the dialog.
				ReadKey(fd.FileName);
			}
		}

		/// <summary>
		/// The label shows only the file name, not the full path.
		/// </summary>
		private void ReadKey(string path)
		{
			openPathLabel.Text = System.IO.Path.GetFileName(path);
			SetKeyText(File.ReadAllText(path));
		}

		/// <summary>
		/// Only the first dropped file is checked. A ".txt" extension allows a Link effect, and
		/// anything else gets None. Exceptions from the helper are ignored.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs e)
		{
			object data = e.Data.GetData(DataFormats.FileDrop, true);
			if(data == null)
			{
				base.OnDragEnter(e);
				return;
			}

			string path = ((string[])data)[0];
			string ext = Extensions.GetExt(path);

			//с помощью события DragEnter (происходит при попадании объекта в зону КОМПОНЕНТА)
			//выставляем эффекты перетаскивания (допустимые операции).
			//В GetData(DataFormats.FileDrop) мы передаем параметр FileDrop
			//т.е. говорим о том, что будем перетаскивать файлы

			e.Effect = (ext == ".txt") ? (DragDropEffects.Link) : (DragDropEffects.None);

			var point = Cursor.Position;
			Win32Point wpt;
			wpt.x = point.X;
			wpt.y = point.Y;

			// Prepare the helper to handle this operation
			base.OnDragEnter(e);
			try
			{
				_ddHelper.DragEnter(Handle, e.Data as System.Runtime.InteropServices.ComTypes.IDataObject, ref wpt, (int)e.Effect);
			}
			catch
			{
			}
		}

		protected override void OnDragLeave(System.EventArgs e)
		{
			base.OnDragLeave(e);

			_ddHelper.DragLeave();
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			var point = Cursor.Position;
			Win32Point wpt;
			wpt.x = point.X;
			wpt.y = point.Y;

			base.OnDragOver(e);
			_ddHelper.DragOver(ref wpt, (int)e.Effect);
		}

		/// <summary>
		/// Only the first file is loaded, and only if it ends in ".txt"; the helper is told of the
		/// drop either way.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);

			string[] data = e.Data.GetData(DataFormats.FileDrop, true) as string[];
			if (data == null)
				return;

			string path = data[0];
			string ext = Extensions.GetExt(path);

			if (ext == ".txt")
			{
				ReadKey(path);
			}

			var point = Cursor.Position;
			Win32Point wpt;
			wpt.x = point.X;
			wpt.y = point.Y;

			_ddHelper.Drop(e.Data as System.Runtime.InteropServices.ComTypes.IDataObject, ref wpt, (int)e.Effect);
		}

		[DllImport("User32.dll")]
		protected static extern int SetClipboardViewer(int hWndNewViewer);

		[DllImport("User32.dll")]
		protected static extern bool ChangeClipboardChain(System.IntPtr hWndRemove, System.IntPtr hWndNewNext);

		/// <summary>
		/// Base handling runs first. Clipboard changes refresh Paste and are passed to the next
		/// viewer so the rest of the chain still gets them.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == WM_DRAWCLIPBOARD) // WM_DRAWCLIPBOARD
			{
				UpdateClipboard();
				ControlExtensions.SendMessage(_nextViewer, (uint)m.Msg, m.WParam, m.LParam);
			}
			else if (m.Msg == WM_CHANGECBCHAIN)
			{
				// The viewer leaving the chain is skipped; any other change goes down the chain.
				if (m.WParam == _nextViewer)
					_nextViewer = m.LParam;
				else
					ControlExtensions.SendMessage(_nextViewer, (uint)m.Msg, m.WParam, m.LParam);
			}
		}

		protected override void OnHandleDestroyed(System.EventArgs e)
		{
			// Leaves the clipboard viewer chain, so it keeps no handle of a closed dialog.
			ChangeClipboardChain(Handle, _nextViewer);
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// Runs the same parse and check as SetKeyText, so Paste is enabled exactly when pasting
		/// would be accepted.
		/// </summary>
		private void UpdateClipboard()
		{
			var text = Clipboard.GetText();
			pasteButton.Enabled = IsKey(ParseKey(text));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds a seven-row table: the Open and Paste buttons with the file label, the read-only
		/// non-wrapping key box in the stretching row, the device label, the attention panel, and
		/// OK and Cancel. AllowDrop and KeyPreview enable the drag-drop and Ctrl+V handling.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.deviceLabel = new Label();
			this.flowLayoutPanel1 = new FlowLayoutPanel();
			this.openKeyButton = new Button();
			this.pasteButton = new Button();
			this.openPathLabel = new Label();
			this.attentionLayoutPanel = new FlowLayoutPanel();
			this.attentionLabel = new Label();
			this.keyBorder = new Panel();
			this.keyTextBox = new EnterKeyTextBox();
			this.tableLayoutPanel1.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.attentionLayoutPanel.SuspendLayout();
			this.keyBorder.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.Controls.Add(this.okButton, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this.cancelButton, 1, 5);
			this.tableLayoutPanel1.Controls.Add(this.deviceLabel, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.attentionLayoutPanel, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.keyBorder, 0, 1);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 7;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 34F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 34F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 9F));
			this.tableLayoutPanel1.Size = new Size(547, 497);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// okButton
			// 
			this.okButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.Location = new Point(159, 457);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(111, 28);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.OkButtonClick);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(276, 457);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(111, 28);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// deviceLabel
			// 
			this.deviceLabel.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.deviceLabel, 2);
			this.deviceLabel.Location = new Point(3, 394);
			this.deviceLabel.Margin = new Padding(3);
			this.deviceLabel.MinimumSize = new Size(15, 24);
			this.deviceLabel.Name = "deviceLabel";
			this.deviceLabel.Padding = new Padding(3);
			this.deviceLabel.Size = new Size(15, 24);
			this.deviceLabel.TabIndex = 5;
			this.deviceLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 2);
			this.flowLayoutPanel1.Controls.Add(this.openKeyButton);
			this.flowLayoutPanel1.Controls.Add(this.pasteButton);
			this.flowLayoutPanel1.Controls.Add(this.openPathLabel);
			this.flowLayoutPanel1.Dock = DockStyle.Fill;
			this.flowLayoutPanel1.Location = new Point(0, 0);
			this.flowLayoutPanel1.Margin = new Padding(0);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new Size(547, 34);
			this.flowLayoutPanel1.TabIndex = 7;
			// 
			// openKeyButton
			// 
			this.openKeyButton.Location = new Point(3, 3);
			this.openKeyButton.Name = "openKeyButton";
			this.openKeyButton.Size = new Size(111, 28);
			this.openKeyButton.TabIndex = 3;
			this.openKeyButton.Text = "Open...";
			this.openKeyButton.UseVisualStyleBackColor = true;
			this.openKeyButton.Click += new System.EventHandler(this.OpenKeyButtonClick);
			// 
			// pasteButton
			// 
			this.pasteButton.Location = new Point(120, 3);
			this.pasteButton.Name = "pasteButton";
			this.pasteButton.Size = new Size(111, 28);
			this.pasteButton.TabIndex = 5;
			this.pasteButton.Text = "Paste";
			this.pasteButton.UseVisualStyleBackColor = true;
			// 
			// openPathLabel
			// 
			this.openPathLabel.AutoSize = true;
			this.openPathLabel.Dock = DockStyle.Left;
			this.openPathLabel.Location = new Point(237, 0);
			this.openPathLabel.MinimumSize = new Size(15, 0);
			this.openPathLabel.Name = "openPathLabel";
			this.openPathLabel.Padding = new Padding(3, 2, 3, 3);
			this.openPathLabel.Size = new Size(15, 34);
			this.openPathLabel.TabIndex = 4;
			this.openPathLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// attentionLayoutPanel
			// 
			this.attentionLayoutPanel.AutoSize = true;
			this.attentionLayoutPanel.BackColor = Color.Gold;
			this.tableLayoutPanel1.SetColumnSpan(this.attentionLayoutPanel, 2);
			this.attentionLayoutPanel.Controls.Add(this.attentionLabel);
			this.attentionLayoutPanel.Dock = DockStyle.Fill;
			this.attentionLayoutPanel.Location = new Point(3, 424);
			this.attentionLayoutPanel.Margin = new Padding(3, 3, 3, 6);
			this.attentionLayoutPanel.MinimumSize = new Size(0, 24);
			this.attentionLayoutPanel.Name = "attentionLayoutPanel";
			this.attentionLayoutPanel.Size = new Size(541, 24);
			this.attentionLayoutPanel.TabIndex = 8;
			// 
			// attentionLabel
			// 
			this.attentionLabel.AutoSize = true;
			this.attentionLabel.Dock = DockStyle.Left;
			this.attentionLabel.ForeColor = SystemColors.ControlText;
			this.attentionLabel.Location = new Point(3, 3);
			this.attentionLabel.Margin = new Padding(3);
			this.attentionLabel.MaximumSize = new Size(450, 0);
			this.attentionLabel.MinimumSize = new Size(15, 0);
			this.attentionLabel.Name = "attentionLabel";
			this.attentionLabel.Size = new Size(15, 15);
			this.attentionLabel.TabIndex = 0;
			this.attentionLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// keyBorder
			// 
			this.keyBorder.BorderStyle = BorderStyle.FixedSingle;
			this.tableLayoutPanel1.SetColumnSpan(this.keyBorder, 2);
			this.keyBorder.Controls.Add(this.keyTextBox);
			this.keyBorder.Dock = DockStyle.Fill;
			this.keyBorder.Location = new Point(3, 37);
			this.keyBorder.Name = "keyBorder";
			this.keyBorder.Size = new Size(541, 351);
			this.keyBorder.TabIndex = 9;
			// 
			// keyTextBox
			// 
			this.keyTextBox.BackColor = SystemColors.Control;
			this.keyTextBox.BorderStyle = BorderStyle.None;
			this.keyTextBox.CommentColor = Color.Green;
			this.keyTextBox.CommentReg = null;
			this.keyTextBox.DeviceSerial = 0U;
			this.keyTextBox.Dock = DockStyle.Fill;
			this.keyTextBox.ErrorColor = Color.Red;
			this.keyTextBox.ErrorGroupName = null;
			this.keyTextBox.HeaderColor = Color.DarkCyan;
			this.keyTextBox.HeaderGroupName = null;
			this.keyTextBox.KeyColor = Color.DarkGoldenrod;
			this.keyTextBox.KeyReg = null;
			this.keyTextBox.Location = new Point(0, 0);
			this.keyTextBox.Name = "keyTextBox";
			this.keyTextBox.ParamErrorRegs = null;
			this.keyTextBox.ParamRegs = null;
			this.keyTextBox.ReadOnly = true;
			this.keyTextBox.SerialReg = null;
			this.keyTextBox.Size = new Size(539, 349);
			this.keyTextBox.TabIndex = 4;
			this.keyTextBox.Text = "";
			this.keyTextBox.ValueGroupName = null;
			this.keyTextBox.WordWrap = false;
			// 
			// EnterKeyForm
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new SizeF(7F, 15F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(547, 497);
			this.Controls.Add(this.tableLayoutPanel1);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EnterKeyForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Activation key";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.attentionLayoutPanel.ResumeLayout(false);
			this.attentionLayoutPanel.PerformLayout();
			this.keyBorder.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
