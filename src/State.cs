using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using static PelroLia.LocaleBase;

namespace PelroLia
{
    /// <summary>
    /// Settings of the program, kept in one file per user. Current is read on first use; a
    /// missing or broken file gives the defaults.
    /// </summary>
    public class State
    {
        static State _current;
        static readonly object _lock = new object();

        public static State Current
        {
            get
            {
                lock (_lock)
                {
                    return _current ?? (_current = Load());
                }
            }
        }

        /// <summary>
        /// Writes the current settings; a failure is logged and shown, never thrown.
        /// </summary>
        public static void Save()
        {
            try
            {
                var serializer = new DataContractSerializer(typeof(State));
                using (var stream = File.Create(PathManager.SettingsFile))
                {
                    serializer.WriteObject(stream, Current);
                }
            }
            catch (Exception ex)
            {
                Log.Add(ex);
                MessageBox.Show(Locale.Default.StateException, Locale.Default.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reads the settings file; the defaults when it is missing or unreadable.
        /// </summary>
        internal static State Load()
        {
            State state = null;
            try
            {
                if (File.Exists(PathManager.SettingsFile))
                {
                    var serializer = new DataContractSerializer(typeof(State));
                    using (var stream = File.OpenRead(PathManager.SettingsFile))
                    {
                        state = (State)serializer.ReadObject(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Add(ex);
            }
            state = state ?? new State();
            state.Normalize();
            return state;
        }

        /// <summary>
        /// Server name without the scheme: "http://127.0.0.1:8000" gives "127.0.0.1:8000".
        /// </summary>
        public static string GetFirmwareServerName()
        {
            var server = Current.FirmwaresServer ?? "";
            var match = Regex.Match(server, @"(?<schema>https?[:\/]*)(?<server>.*)");
            return match.Success ? match.Groups["server"].Value : server;
        }

        /// <summary>
        /// Fills what an older or a hand-edited file left out.
        /// </summary>
        void Normalize()
        {
            if (Lang < 0)
                Lang = GetDefaultLanguage() == "Русский" ? Language.Ru : Language.En;
            if (Lang > Language.En)
                Lang = Language.En;
            if (FirmwaresServerList == null || FirmwaresServerList.Count == 0)
                FirmwaresServerList = new List<string> { DefaultFirmwaresServer };
            if (string.IsNullOrEmpty(FirmwaresServer))
                FirmwaresServer = FirmwaresServerList[0];
            FirmwaresServer = FirmwaresServer.TrimEnd('/');
            if (!FirmwaresServerList.Contains(FirmwaresServer))
                FirmwaresServerList.Add(FirmwaresServer);
        }

        /// <summary>
        /// Firmware server used until the options name another one.
        /// </summary>
        const string DefaultFirmwaresServer = "http://127.0.0.1:8000";

        public int Lang { get; set; } = -1;
        public bool SavePassword { get; set; }
        public bool SkipVerify { get; set; }
        public bool DisableActivationWarnings { get; set; }
        public bool EnmiTurnOffDisplay { get; set; }
        public bool DownloadFirmwareAlways { get; set; }
        public bool CheckFirmwareBeforeAuto { get; set; }
        public bool DownloadFirmwareBeforeAuto { get; set; }
        public string FirmwaresServer { get; set; }
        public List<string> FirmwaresServerList { get; set; }
        public string FirmwareDirectory { get; set; }
        public int GroupId { get; set; }
        public int DevId { get; set; }
        public Dictionary<string, int> DevInGroupId { get; set; }
        public Dictionary<uint, DevState> DevicesState { get; set; }
        public uint EthSN { get; set; }
        public bool EthSNConnection { get; set; }
        public bool BlockUsb { get; set; }
        public int ViewId { get; set; }
    }
}
