/*
 * Checks and downloads the newest firmware of one device model from the configured server. Every
 * request goes through Fetch, which saves the server's file to a temporary file while polling
 * every 50 ms for the shared handle or a timeout. A check reads the version from that file and
 * keeps the file until the next check, Reset or Dispose. A download copies the file into the
 * firmware folder and registers it with the device. State changes raise StateChanged, except where
 * _state is written directly; DownloadUpdate raises it once at its end and signals the handle.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mime;
using System.Threading;
using PelroLia.Devices;
using PelroLia.Devices.Base;
using SolvoZa.Update;
using static PelroLia.LocaleBase;

namespace PelroLia
{
    /// <summary>
    /// Asks the firmware server for the newest firmware of a model and downloads it. The server
    /// answers with the file itself; its version is read from the file. A request stops when the
    /// operation's handle is set.
    /// </summary>
    public class UpdateFirmwareManager : IDisposable
    {
        /// <summary>
        /// The first StartAutoUpdate sets this to 1 through Interlocked.Exchange, so later calls
        /// from any thread return at once.
        /// </summary>
        static int _autoUpdateStarted;

        /// <summary>
        /// Shared stop signal: Fetch polls it and cancels when it is set, and DownloadUpdate sets
        /// it when finishing. Nothing here resets it, so a later request on the same handle stops
        /// at its first poll unless the download has already completed.
        /// </summary>
        readonly ManualResetEvent _handle;
        /// <summary>
        /// The WebClient of the request in progress, kept so that Dispose can cancel it; null
        /// between requests.
        /// </summary>
        WebClient _client;
        /// <summary>
        /// Temporary file of the last check; the next check replaces it, and Reset and Dispose
        /// delete it.
        /// </summary>
        string _checkedFile;
        UpdateServiceState _state;

        public UpdateFirmwareManager(ManualResetEvent handle)
        {
            _handle = handle;
        }

        public UpdateServiceState State
        {
            get => _state;
            // Assigning through this setter raises StateChanged, while direct writes to _state
            // stay silent.
            private set
            {
                _state = value;
                StateChanged?.Invoke(this, new UpdateServiceStatusEventArgs(value));
            }
        }

        /// <summary>Full path of the last downloaded file, or null.</summary>
        public string DownloadedFileName { get; private set; }

        public event EventHandler<UpdateServiceStatusEventArgs> StateChanged;

        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        /// <summary>
        /// A download finished: the model's ID and the manager that downloaded.
        /// </summary>
        public static event UpdateFirmwareEventHandler FirmwareUpdated;

        /// <summary>
        /// Downloads, once in the background, the newest firmware of every model whose download
        /// is enabled in the options.
        /// </summary>
        public static void StartAutoUpdate()
        {
            if (!OEM.IsUpdateAvailable || Interlocked.Exchange(ref _autoUpdateStarted, 1) == 1) return;
            new Thread(() =>
            {
                // Only models with automatic download enabled and a server name are tried, and
                // each gets its own manager and handle.
                foreach (var device in DeviceList.GetAll().Where(x => x.AutoUpdateFirmwareEnabled && !string.IsNullOrEmpty(x.FirmwareServerName)))
                {
                    try
                    {
                        using (var manager = new UpdateFirmwareManager(new ManualResetEvent(false)))
                        {
                            // The local version passed in is what GetMaxVersion returns for the
                            // model's firmware list; a download follows only when CheckUpdate
                            // reports UpdateAvailable.
                            manager.CheckUpdate(device, device.GetMaxVersion(out _, device.Firmwares.ToList(), true));
                            if (manager.State == UpdateServiceState.UpdateAvailable)
                                manager.DownloadUpdate(device);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged per model, so one failing model does not stop the
                        // rest.
                        Log.Add(ex);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Reset()
        {
            // Throws while a download is in progress; otherwise the state is cleared without
            // raising StateChanged.
            if (_state == UpdateServiceState.Downloading)
                throw new InvalidOperationException(Locale.Update.UpdateServiceUnableToReset);
            DeleteCheckedFile();
            DownloadedFileName = null;
            _state = UpdateServiceState.None;
        }

        /// <summary>
        /// Compares the server's newest firmware with localVersion (null: none is kept here).
        /// </summary>
        public void CheckUpdate(BaseDevice device, VersionInfo localVersion)
        {
            // Uses a 60-second limit. On failure FetchVersion has already set and reported the
            // reason.
            var server = FetchVersion(device, 60000);
            if (server == null) return;
            // A null local version counts as needing the update.
            State = localVersion == null || localVersion.IsUpdateNeeded(server) ? UpdateServiceState.UpdateAvailable : UpdateServiceState.UpdateNotNeeded;
        }

        /// <summary>
        /// Version of the server's newest firmware, or null.
        /// </summary>
        public VersionInfo GetAvailiableVersion(BaseDevice device)
        {
            // Uses a 10-second limit; success sets UpdateAvailable without raising StateChanged.
            var server = FetchVersion(device, 10000);
            if (server != null) _state = UpdateServiceState.UpdateAvailable;
            return server;
        }

        /// <summary>
        /// Downloads the newest firmware into the download folder and puts it first in the
        /// model's list. The path, or null on failure.
        /// </summary>
        public string DownloadUpdate(BaseDevice device)
        {
            string path = null;
            try
            {
                State = UpdateServiceState.Downloading;
                // A timeout of 0 means no limit, so only the handle can stop it; progress events
                // are passed on.
                var result = Fetch(device, 0, true, out var file, out var name);
                if (result != UpdateServiceState.None)
                {
                    _state = result;
                    return null;
                }
                // A file whose version cannot be read is deleted and reported as no firmware
                // available.
                var version = device.GetMeterVersion(file);
                if (version == null)
                {
                    File.Delete(file);
                    _state = UpdateServiceState.UpdateNotAvailiable;
                    return null;
                }
                // Uses the name from the server's header when given, otherwise one built from the
                // server name, the version and the extension.
                path = Path.Combine(PathManager.FirmwareDirectory, name ?? $"{device.FirmwareServerName}_{version}{Format(device)}");
                File.Copy(file, path, true);
                File.Delete(file);
                // A path already in the list keeps its place and a new one goes first; either way
                // it becomes the selected firmware.
                if (!device.Firmwares.Contains(path))
                    device.Firmwares.Insert(0, path);
                device.FirmwareIndex = device.Firmwares.IndexOf(path);
                DownloadedFileName = path;
                device.OnFirmwaresUpdated();
                _state = UpdateServiceState.DownloadComplete;
                return path;
            }
            catch (Exception ex)
            {
                Log.Add(ex);
                _state = UpdateServiceState.DownloadFailed;
                return null;
            }
            finally
            {
                // The handle is signalled on every outcome so that waiters wake. StateChanged then
                // carries the final state, and FirmwareUpdated follows only a completed download.
                _handle.Set();
                StateChanged?.Invoke(this, new UpdateServiceStatusEventArgs(_state));
                if (_state == UpdateServiceState.DownloadComplete)
                    FirmwareUpdated?.Invoke(device.ID, this);
            }
        }

        /// <summary>
        /// The model's firmware file extension, lowercased; ".mhx" when the model gives none.
        /// </summary>
        static string Format(BaseDevice device) => (device.FirmwareFileFormat ?? ".mhx").ToLowerInvariant();

        VersionInfo FetchVersion(BaseDevice device, int timeout)
        {
            // Sets Checking silently and removes the previous check's file before the new request.
            _state = UpdateServiceState.Checking;
            DeleteCheckedFile();
            var result = Fetch(device, timeout, false, out _checkedFile, out _);
            if (result != UpdateServiceState.None)
            {
                State = result;
                return null;
            }
            var version = device.GetMeterVersion(_checkedFile);
            if (version == null) State = UpdateServiceState.UpdateNotAvailiable;
            return version;
        }

        /// <summary>
        /// Downloads the server's file for the device to a temporary file. None when it came;
        /// otherwise the state that says why not.
        /// </summary>
        UpdateServiceState Fetch(BaseDevice device, int timeout, bool progress, out string file, out string name)
        {
            // The temporary name is a new GUID's 32 hex digits plus the model's extension.
            file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Format(device));
            name = null;
            if (!OEM.IsUpdateAvailable || string.IsNullOrEmpty(device.FirmwareServerName))
                return UpdateServiceState.UpdateNotAvailiable;
            using (var client = new WebClient())
            {
                _client = client;
                if (progress)
                    client.DownloadProgressChanged += (s, e) => DownloadProgressChanged?.Invoke(this, e);
                var task = client.DownloadFileTaskAsync(new Uri(device.GetFirmwareLink(PelroLia.State.Current.FirmwaresServer)), file);
                var timer = Stopwatch.StartNew();
                var cancelled = false;
                // Polls every 50 ms. The handle, or a positive timeout running out, cancels the
                // request and waits for the task to end.
                while (System.Threading.Tasks.Task.WaitAny(new[] { task }, 50) < 0)
                {
                    if (_handle.WaitOne(0) || (timeout > 0 && timer.ElapsedMilliseconds > timeout))
                    {
                        // Records whether the handle caused the stop rather than the timeout.
                        cancelled = _handle.WaitOne(0);
                        client.CancelAsync();
                        System.Threading.Tasks.Task.WaitAny(task);
                        break;
                    }
                }
                _client = null;
                // A 404 gives Server404Error. A stop by the handle, or a local IOException, gives
                // DownloadFailed. Anything else, such as a timeout, gives ServerError.
                if (task.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
                {
                    DeleteFile(file);
                    var error = task.Exception?.InnerException as WebException;
                    if ((error?.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                        return UpdateServiceState.Server404Error;
                    if (cancelled || error?.Status == WebExceptionStatus.RequestCanceled && _handle.WaitOne(0))
                        return UpdateServiceState.DownloadFailed;
                    if (task.Exception?.InnerException is IOException)
                        return UpdateServiceState.DownloadFailed;
                    return UpdateServiceState.ServerError;
                }
                var disposition = client.ResponseHeaders?["Content-Disposition"];
                if (!string.IsNullOrEmpty(disposition))
                {
                    try
                    {
                        // GetFileName strips any folder part from the header's name; an unparsable
                        // header leaves name null.
                        name = Path.GetFileName(new ContentDisposition(disposition).FileName);
                    }
                    catch (FormatException)
                    {
                    }
                }
                if (string.IsNullOrEmpty(name))
                {
                    Log.Add(Locale.Update.UpdateServiceMustSetFileName);
                    name = null;
                }
                else
                {
                    // Swaps in the model's extension, so "fw.bin" becomes "fw.mhx" with the
                    // default extension.
                    name = Path.ChangeExtension(name, Format(device));
                }
                // An empty body means the server has no firmware for the model.
                if (new FileInfo(file).Length == 0)
                {
                    DeleteFile(file);
                    return UpdateServiceState.UpdateNotAvailiable;
                }
                return UpdateServiceState.None;
            }
        }

        void DeleteCheckedFile()
        {
            DeleteFile(_checkedFile);
            _checkedFile = null;
        }

        static void DeleteFile(string file)
        {
            try
            {
                // A null path or a missing file does nothing, and only IOException is swallowed.
                if (file != null && File.Exists(file)) File.Delete(file);
            }
            catch (IOException)
            {
            }
        }

        public void Dispose()
        {
            try
            {
                // Cancels a request that may still be running on another thread; a failure is
                // logged and cleanup goes on.
                _client?.CancelAsync();
            }
            catch (Exception ex)
            {
                Log.Add(ex);
            }
            DeleteCheckedFile();
        }
    }
}
