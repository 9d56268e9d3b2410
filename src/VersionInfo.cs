using System;
using System.Linq;

namespace PelroLia
{
    /// <summary>
    /// Version of a firmware file: up to four numbers, most significant first, where -1 marks a
    /// part the file does not give; the revision and the date come from their own records.
    /// </summary>
    public class VersionInfo
    {
        readonly int[] _parts;

        public VersionInfo(int v0, int v1, int v2, int v3)
        {
            _parts = new[] { v0, v1, v2, v3 };
        }

        /// <summary>
        /// The parts are (sub, main, pcb) of the Mikla memory layout.
        /// </summary>
        public bool IsMiklaVersion { get; set; }

        public int Revision { get; set; }

        public bool RevisionPlus { get; set; }

        public DateTime? Date { get; set; }

        /// <summary>
        /// The .hex image ends with a picture record.
        /// </summary>
        public bool HasPicture { get; set; }

        /// <summary>
        /// True when other is newer than this version, or unknown. Equal versions need no
        /// update, so among equal files the first one found is kept.
        /// </summary>
        public bool IsUpdateNeeded(VersionInfo other)
        {
            if (other == null) return true;
            for (int i = 0; i < _parts.Length; i++)
            {
                if (_parts[i] != other._parts[i]) return other._parts[i] > _parts[i];
            }
            if (Revision != other.Revision) return other.Revision > Revision;
            if (RevisionPlus != other.RevisionPlus) return other.RevisionPlus;
            if (Date.HasValue && other.Date.HasValue) return other.Date.Value > Date.Value;
            return false;
        }

        /// <summary>
        /// "1.2.3.4", or "1.2.3" when a part is absent; " r10" and "+" follow for a revision.
        /// </summary>
        public override string ToString()
        {
            var text = string.Join(".", _parts.Where(x => x >= 0));
            if (Revision > 0) text += " r" + Revision;
            if (RevisionPlus) text += "+";
            return text;
        }
    }
}
