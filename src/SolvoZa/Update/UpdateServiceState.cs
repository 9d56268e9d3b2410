namespace SolvoZa.Update
{
    /// <summary>
    /// State of a firmware check or download. Server404Error keeps the HTTP code as its value.
    /// </summary>
    public enum UpdateServiceState
    {
        None = 0,
        Checking,
        UpdateAvailable,
        UpdateNotNeeded,
        UpdateNotAvailiable,
        Downloading,
        DownloadComplete,
        DownloadFailed,
        ServerError,
        Server404Error = 404,
    }
}
