using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace PelroLia
{
    /// <summary>
    /// Registers or removes the .mhx file type by writing a batch file and running it elevated.
    /// </summary>
    public class FileAssociation
    {
        // Saves Assoc info to the reg file.
        private const string REG = "mhxregister.bat";

        // Needed so that Windows Shell - notices the change.
        private const int SHCNE_ASSOCCHANGED = 0x08000000;
        /// <summary>
        /// Tells SHChangeNotify that no item pointers are passed; both items are IntPtr.Zero.
        /// </summary>
        private const uint SHCNF_IDLIST = 0;

        // Associates an extension with our app
        public static void Associate(string description = null, string icon = null)
        {
            // Must be executed with Admin mode.
            // Saves file associcaition info to the reg file.
            // This file runs with Admin prev.
            string applicationLocation =  Assembly.GetExecutingAssembly().Location;

            using (FileStream CreateRegistryBatchStream = File.Create(REG))
            using (StreamWriter fileWriter = new StreamWriter(CreateRegistryBatchStream, Encoding.Default))
            {
                // The console code page is set first so a non-ASCII application path is written
                // correctly. Major version above 5 is Vista and later, where both 64- and 32-bit
                // registry views are cleared. Both then add an icon.
                fileWriter.WriteLine(String.Format(@"chcp {0}", Encoding.Default.WindowsCodePage));
                if (Environment.OSVersion.Version.Major > 5)
                {
                    // For windows 64 bits.
                    fileWriter.WriteLine(@"reg delete HKCR\MHXFile\ /f /reg:64");
                    fileWriter.WriteLine(@"reg delete HKCR\MHXFile\ /f /reg:32");
                }
                else
                {
                    fileWriter.WriteLine(@"reg delete HKCR\MHXFile\ /f");
                }
                fileWriter.WriteLine(@"reg add HKCR\MHXFile\DefaultIcon /ve /f /d """ + applicationLocation + @""",0");

                fileWriter.WriteLine(@"assoc .mhx=MHXFile");
                // In a batch file %% stands for a literal %, so the stored command receives "%1",
                // the opened file path.
                fileWriter.WriteLine(@"ftype MHXFile=" + applicationLocation + @" ""%%1""");
            }

            RunAndDeleteRegistry();


            // Notify Windows that a file association has been changed.
            SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
        }

        // Detects whether the extension is associated with this app.
        public static bool IsAssociated
        {
            get
            {
                // Gets info on extension from registry.
                var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@".mhx", false);
                if (key == null)
                {
                    return false;
                }
                key.Dispose();

                // Both the extension key and the open command must exist. The command must contain
                // this executable's path for the app to count as associated.
                key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"MHXFile\shell\open\command", false);
                if (key == null)
                {
                    return false;
                }

                // Is this app associated with extension?
                var applicationLocation =  Assembly.GetExecutingAssembly().Location;
                var str = (string) key.GetValue(null);
                key.Dispose();
                if (str == null || str.IndexOf(applicationLocation) < 0)
                {
                    return false;
                }
                return true;
            }
        }

        // Removes association
        public static void Remove()
        {
            // Clearing assoc and ftype leaves the keys in place but with empty values.
            using (FileStream CreateRegistryBatchStream = File.Create(REG))
            using (StreamWriter fileWriter = new StreamWriter(CreateRegistryBatchStream))
            {
                fileWriter.WriteLine(@"assoc .mhx=");
                fileWriter.WriteLine(@"ftype MHXFile=");
            }

            RunAndDeleteRegistry();

            // Notify Windows that a file association has been changed.
            SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
        }

        private static void RunAndDeleteRegistry()
        {
            var psi = new ProcessStartInfo (REG);

            // Must run with admin pre
            if (Environment.OSVersion.Version.Major > 5)
            {
                // The "runas" verb asks for elevation. A refused prompt throws, and the empty
                // catch swallows it, so the association silently stays unchanged.
                psi.Verb = "runas";
            }

            // Hide window
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.CreateNoWindow = true;
            try
            {
                using (var process = Process.Start(psi))
                {
                    process.WaitForExit();
                }
            }
            catch
            {
            }
            // Deletes the reg file...
            try
            {
                // The batch file is deleted even when running it failed.
                File.Delete(REG);
            }
            catch
            {
            }
        }

        [DllImport("shell32.dll", EntryPoint = "SHChangeNotify", SetLastError = true)]
        private static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);
    }
}
