/*
 * Recolours the whole rich text on every text change using configurable regular expressions. All
 * text is first set to KeyColor, then comment matches, parameter matches, the serial-number match
 * and parameter-error matches are painted in that order, so later passes overwrite earlier ones.
 * ChangeColor colours each match's named header and value groups separately. The value of the
 * first SerialReg match is checked against DeviceSerial by CheckSerial and painted in ErrorColor
 * when it does not fit. The caret and selection are restored at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms;

namespace PelroLia
{
    public class EnterKeyTextBox : RichTextBox
    {
        public string HeaderGroupName { get; set; }
        public string ValueGroupName { get; set; }
        public string ErrorGroupName { get; set; }

        public Color KeyColor { get; set; } = Color.DarkGoldenrod;
        public Color CommentColor { get; set; } = Color.Green;
        public Color HeaderColor { get; set; } = Color.DarkCyan;
        public Color ErrorColor { get; set; } = Color.Red;

        public string CommentReg { get; set; }

        public string SerialReg { get; set; }

        public uint DeviceSerial { get; set; }

        public string KeyReg { get; set; }

        public List<string> ParamRegs { get; set; }

        public List<string> ParamErrorRegs { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            var isComment = !string.IsNullOrWhiteSpace(CommentReg);
            // Every entry must be non-blank, so a list such as ["a", " "] turns off all parameter
            // patterns. An empty list passes the test but has nothing to run.
            var isParam = ParamRegs != null && ParamRegs.All(x => !string.IsNullOrWhiteSpace(x));
            var isParamError = ParamErrorRegs != null && ParamErrorRegs.All(x => !string.IsNullOrWhiteSpace(x));
            var isSerial = !string.IsNullOrWhiteSpace(SerialReg);

            var text = Text;
            // The colouring moves the selection, so the caret and selection are put back after it.
            var selectionStart = SelectionStart;
            var selectionLength = SelectionLength;

            // Resetting everything first clears colours from the previous edit; text that matches
            // no pattern keeps KeyColor.
            SelectAll();
            SelectionColor = KeyColor;

            if (isComment)
            {
                var commentMatches = Regex.Matches(text, CommentReg);
                ChangeColor(commentMatches, HeaderColor, CommentColor);
            }
            if (isParam)
            {
                var paramsMatches = ParamRegs.Select(x => Regex.Matches(text, x));
                foreach (var matches in paramsMatches)
                {
                    // Parameter values are drawn in the normal ForeColor; only their headers are
                    // highlighted.
                    ChangeColor(matches, HeaderColor, ForeColor);
                }
            }
            if (isSerial)
            {
                // Only the first match of SerialReg is checked.
                var match = Regex.Match(text, SerialReg);
                if (match.Success)
                {
                    // A serial that fits leaves the earlier colours alone; only a mismatch
                    // repaints the match.
                    if (!CheckSerial(DeviceSerial, match.Groups[ValueGroupName].Value))
                    {
                        ChangeColor(match, HeaderColor, ErrorColor);
                    }
                }
            }
            if (isParamError)
            {
                var errorMatches = ParamErrorRegs.Select(x => Regex.Matches(text, x));
                foreach (var matches in errorMatches)
                {
                    foreach (Match match in matches)
                    {
                        var gr = match.Groups[ErrorGroupName];
                        // A match is an error only when the error group captured non-blank text.
                        // The recolouring then marks the value group, or the whole match if there
                        // is no header or value, rather than the error group itself.
                        if (gr.Success && !string.IsNullOrWhiteSpace(gr.Value))
                        {
                            ChangeColor(match, HeaderColor, ErrorColor);
                        }
                    }
                }
            }
            Select(selectionStart, selectionLength);
        }

        /// <summary>
        /// A "min-max" pattern, when present, takes precedence. For example, "100-200" accepts 150
        /// and rejects 250, and "1-3, 7" is read only as 1..3. Otherwise any listed number that
        /// equals the serial passes, so "5 7 9" accepts 7. Numbers too large for uint fail to
        /// parse: they reject a range and are skipped in a list.
        /// </summary>
        private bool CheckSerial(uint serialNumber, string serialStr)
        {
            var match = Regex.Match(serialStr, @"(?<min>\d+)-(?<max>\d+)");
            if (match.Success)
            {
                var minOk = uint.TryParse(match.Groups["min"].Value, out var min);
                var maxOk = uint.TryParse(match.Groups["max"].Value, out var max);
                if (!minOk || !maxOk)
                {
                    return false;
                }

                return serialNumber >= min && serialNumber <= max;
            }
            else
            {
                var matches = Regex.Matches(serialStr, @"(?<sn>\d+)");
                foreach (Match sn in matches)
                {
                    var ok = uint.TryParse(sn.Groups["sn"].Value, out uint value);
                    if (ok && value == serialNumber)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private void ChangeColor(MatchCollection matches, Color headerColor, Color valueColor)
        {
            foreach (Match match in matches)
            {
                ChangeColor(match, headerColor, valueColor);
            }
        }

        /// <summary>
        /// The whole match is reset to ForeColor, then the header and value groups are painted over
        /// it. In "Speed=10" with header "Speed" and value "10", the "=" stays ForeColor. If
        /// neither group matched, the whole match takes valueColor. The selection is collapsed to 0
        /// at the end, and the caller restores it.
        /// </summary>
        private void ChangeColor(Match match, Color headerColor, Color valueColor)
        {
            var header = match.Groups[HeaderGroupName];
            var value = match.Groups[ValueGroupName];

            Select(match.Index, match.Length);
            SelectionColor = ForeColor;
            if (header.Success)
            {
                Select(header.Index, header.Length);
                SelectionColor = headerColor;
            }
            if (value.Success)
            {
                Select(value.Index, value.Length);
                SelectionColor = valueColor;
            }
            if (!header.Success && !value.Success)
            {
                Select(match.Index, match.Length);
                SelectionColor = valueColor;
            }

            Select(0, 0);
        }
    }
}
