/*
 * Shows a warning text, read from a file, in a read-only rich text box and turns names marked
 * between asterisks into clickable links. SetText builds the RTF and stores each link's shown text
 * and target URI in _links. After rendering, it records every character index covered by link text
 * in _linksPositions. Mouse moves test the character under the pointer against that set to switch
 * to the hand cursor and set _mouseOnLink. A click acts only while that flag is set: it finds the
 * link whose text span holds the clicked index and opens it.
 */
using PelroLia.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace PelroLia
{
    public partial class FirmwareWarningForm : Form
    {
        /// <summary>
        /// Captured after InitializeComponent so the cursor can be restored when the pointer leaves
        /// a link.
        /// </summary>
        private Cursor _defaultCursor;
        private bool _mouseOnLink;

        /// <summary>
        /// Keyed by the shown text; if the same text appears again, the first URI is kept.
        /// </summary>
        private Dictionary<string, Uri> _links = new Dictionary<string, Uri>();
        /// <summary>
        /// Indices refer to warningBox.Text, the rendered plain text, not to the RTF source.
        /// </summary>
        private HashSet<int> _linksPositions = new HashSet<int>();

        public bool DisableWarning
        {
            get
            {
                return disableWarningCheckBox.Checked;
            }
            set
            {
                disableWarningCheckBox.Checked = value;
            }
        }

        public FirmwareWarningForm()
        {
            InitializeComponent();

            SetLocale();

            _defaultCursor = warningBox.Cursor;

            warningBox.MouseMove += WarningBoxMouseMove;
            warningBox.MouseClick += WarningBoxMouseClick;
        }

        /// <summary>
        /// The span is found from the first occurrence of the link text. The test also accepts the
        /// index just after the link's last character.
        /// </summary>
        private void WarningBoxMouseClick(object sender, MouseEventArgs e)
        {
            if (!_mouseOnLink)
            {
                return;
            }

            var index = warningBox.GetCharIndexFromPosition(e.Location);
            foreach (var keyValue in _links)
            {
                var link = keyValue.Key;
                var startIndex = warningBox.Text.IndexOf(link);
                var endIndex = startIndex + link.Length;
                if (index >= startIndex && index <= endIndex)
                {
                    LinkClicked(keyValue.Value);
                    return;
                }
            }
        }

        private void WarningBoxMouseMove(object sender, MouseEventArgs e)
        {
            var index = warningBox.GetCharIndexFromPosition(e.Location);
            if (_linksPositions.Contains(index))
            {
                if (warningBox.Cursor != Cursors.Hand)
                {
                    warningBox.Cursor = Cursors.Hand;
                }
                _mouseOnLink = true;
            }
            else
            {
                if (warningBox.Cursor != _defaultCursor)
                {
                    warningBox.Cursor = _defaultCursor;
                }
                _mouseOnLink = false;
            }
        }

        private void SetLocale()
        {
            Text = LocaleBase.Locale.Warning.Title;
            disableWarningCheckBox.Text = LocaleBase.Locale.Warning.DisableWarning;
            okButton.Text = LocaleBase.Locale.Default.Ok;
            cancelButton.Text = LocaleBase.Locale.Default.Cancel;
        }

        /// <summary>
        /// Lines before the first blank line form the Russian part and every later line forms the
        /// English part; blank lines themselves are dropped. The English part is shown only when ru
        /// is false and that part is not blank; otherwise the Russian part is used.
        /// </summary>
        public void SetText(string dir, string warningPath, bool ru)
        {
            _links.Clear();
            _linksPositions.Clear();

            var lines = File.ReadAllLines(warningPath);
            var isEng = false;
            // The lazy match stops at the next asterisk, so "see *a.pdf* and *b*" yields two
            // separate links.
            var fileMacro = new Regex(@"\*(?<fileName>.*?)\*");
            var ruText = new StringBuilder();
            var engText = new StringBuilder();
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (string.IsNullOrWhiteSpace(line))
                {
                    isEng = true;
                    continue;
                }

                // Each line is wrapped in an RTF group and ends with \line, since RTF ignores
                // plain line breaks.
                line = $"{{{line}}}\\line";
                // Each marked name on the line becomes its own link, from left to right.
                while (fileMacro.IsMatch(line))
                {
                    var match = fileMacro.Match(line);
                    // For "*\docs\a.pdf*" with dir "C:\fw", the shown text is "docs\a.pdf" and the
                    // target is C:\fw\docs\a.pdf. The leading backslash is trimmed first because
                    // Path.Combine would otherwise treat the name as rooted and drop dir.
                    var text = match.Groups["fileName"].Value.Trim('\\');
                    var uri = new Uri(Path.Combine(dir, match.Groups["fileName"].Value.TrimStart('\\')));
                    if (!_links.ContainsKey(text))
                    {
                        _links.Add(text, uri);
                    }
                    // Underlined in colour 1; the click on it is taken by WarningBoxMouseClick.
                    var link = "{\\ul\\cf1 TEXT}";
                    // Backslashes are doubled because a single backslash starts an RTF control
                    // word.
                    link = Regex.Replace(link, "TEXT", text.Replace("\\", "\\\\"));
                    // Only the first marked name is replaced on each pass; the loop repeats until
                    // none remain.
                    line = fileMacro.Replace(line, link, 1);
                }

                if (!isEng)
                {
                    ruText.AppendLine(line);
                }
                else
                {
                    engText.AppendLine(line);
                }
            }

            var ruWarning = ruText.ToString();
            var engWarning = engText.ToString();

            string warning = ruWarning;
            if (!ru && !string.IsNullOrWhiteSpace(engWarning))
            {
                warning = engWarning;
            }
            // The colour table gives \cf1 in the link markup a colour entry to refer to.
            warningBox.Rtf = @"{\rtf1\ansi\ansicpg1251\deff0\deflang1049{\fonttbl{\f0\fnil\fcharset204 Consolas;}}{\colortbl ;\red0\green0\blue128;}" + warning + "}";

            // Positions are taken from the rendered text, because RTF markup shifts character
            // offsets.
            warning = warningBox.Text;
            foreach (var link in _links.Keys)
            {
                // Only the first occurrence of each link text is made clickable.
                var startIndex = warning.IndexOf(link);
                if (startIndex >= 0)
                {
                    for (int i = startIndex; i < startIndex + link.Length; i++)
                    {
                        _linksPositions.Add(i);
                    }
                }
            }
        }

        /// <summary>
        /// PDF and text files are opened through the shell after an existence check; a missing one
        /// shows an error instead. Directories are opened in Explorer. Any other path has "/n,
        /// /select," put before it, so Explorer opens a new window with that item selected.
        /// </summary>
        private void LinkClicked(Uri uri)
        {
            // Turns the file URI back into a path of this system (a Windows path on Windows) with
            // unescaped characters.
            var file = Uri.UnescapeDataString(uri.AbsolutePath.Replace('/', Path.DirectorySeparatorChar));
            // The extension is lower-cased so that "A.PDF" is handled like "a.pdf".
            var ext = Path.GetExtension(file).Trim('.').ToLower();
            var isAcrobat = ext == "pdf" || ext == "txt";
            if (!Directory.Exists(file) && !isAcrobat)
            {
                file = @"/n, /select, """ + file + @"""";
            }
            if (isAcrobat && !File.Exists(file))
            {
                MessageBox.Show(this, $"Файл {file} не существует", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }


            if (isAcrobat)
            {
                Extensions.OpenWithShell(file);
                return;
            }

            var process = new Process();
            var psi = new ProcessStartInfo()
            {
                FileName = "explorer",
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Normal,
                Arguments = file,
            };

            process.StartInfo = psi;
            process.Start();
            process.Dispose();
        }
    }
}
