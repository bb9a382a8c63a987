/// <summary>
/// Receives the download events of DownLoadManager.
/// </summary>
public interface IDownLoadManagerLog
{
    void LogDownloadStarted(string url);
    void LogDownloadComplete(string url);
    void LogDownloadFail(string url);
}
