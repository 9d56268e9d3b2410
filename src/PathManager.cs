using System;
using System.IO;

namespace PelroLia
{
    /// <summary>
    /// Folders of the program: the settings folder in the user's application data and the
    /// folder the firmware files are downloaded to.
    /// </summary>
    public static class PathManager
    {
        static string _firmwareDirectory;

        /// <summary>
        /// Folder of the settings file and the log.
        /// </summary>
        public static string SettingsDirectory
        {
            get
            {
                var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), OEM.Product);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string SettingsFile => Path.Combine(SettingsDirectory, "state.xml");

        public static string LogFile => Path.Combine(SettingsDirectory, "log.txt");

        /// <summary>
        /// Download folder. It is kept as a full path, because a firmware file counts as
        /// downloaded when its path starts with it; it is created when read.
        /// </summary>
        public static string FirmwareDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(_firmwareDirectory))
                    _firmwareDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), OEM.Product, "Firmwares");
                Directory.CreateDirectory(_firmwareDirectory);
                return _firmwareDirectory;
            }
            set
            {
                _firmwareDirectory = string.IsNullOrEmpty(value) ? null : Path.GetFullPath(value);
            }
        }
    }
}
