using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PipeProtocol;
using static PelroLia.LocaleBase;

namespace PelroLia
{
    static class Program
    {
        /// <summary>
        /// One instance at a time: a second start hands its file to the first one and ends. The
        /// language is applied before any device or window is made, since they copy the texts.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            var restart = args.Contains("/restart");
            using (var mutex = new Mutex(true, "Local\\" + OEM.Product + ".SingleInstance", out var owned))
            {
                if (!owned && restart)
                {
                    try
                    {
                        owned = mutex.WaitOne(10000);
                    }
                    catch (AbandonedMutexException)
                    {
                        owned = true;
                    }
                }
                var file = args.Length > 0 && !restart ? Path.GetFullPath(args[0]) : "";
                if (!owned)
                {
                    PipeWorker.Send(file);
                    return;
                }
                // Mono keeps a named mutex within its process, so there a running instance is
                // found by its answer on the pipe, and takes the file.
                if (!restart && Type.GetType("Mono.Runtime") != null && PipeWorker.Send(file, 300))
                {
                    return;
                }

                try
                {
                    Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                    Application.ThreadException += (s, e) =>
                    {
                        Log.Add(e.Exception);
                        MessageBox.Show(e.Exception.Message, Locale.Default.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    };
                    AppDomain.CurrentDomain.UnhandledException += (s, e) => Log.Add(e.ExceptionObject as Exception);
                    TaskScheduler.UnobservedTaskException += (s, e) =>
                    {
                        Log.Add(e.Exception);
                        e.SetObserved();
                    };

                    if (OEM.DefaultCulture != null)
                    {
                        var culture = new CultureInfo(OEM.DefaultCulture);
                        Thread.CurrentThread.CurrentCulture = culture;
                        Thread.CurrentThread.CurrentUICulture = culture;
                        CultureInfo.DefaultThreadCurrentCulture = culture;
                        CultureInfo.DefaultThreadCurrentUICulture = culture;
                    }
                    if (State.Current.Lang == Language.En)
                    {
                        Locale_en.Apply();
                    }

                    PipeWorker.Start();
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    BindingNotifications.Register();
                    var form = new MainForm();
                    using (var icon = EmbeddedResource.GetStream(OEM.Icon))
                    {
                        if (icon != null) form.Icon = new System.Drawing.Icon(icon);
                    }
                    Application.Run(form);
                }
                catch (Exception ex)
                {
                    Log.Add(ex);
                    MessageBox.Show(ex.Message, Locale.Default.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    PipeWorker.Stop();
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
