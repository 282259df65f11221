/*
 * Names the integer codes stored in a download's state field.
 */
namespace AzureusEngine.AzCommunication
{
    public enum DownloadState
    {
        ST_WAITING = 1,
        ST_PREPARING = 2,
        ST_READY = 3,
        ST_DOWNLOADING = 4,
        ST_SEEDING = 5,
        ST_STOPPING = 6,
        ST_STOPPED = 7,
        ST_ERROR = 8,
        ST_QUEUED = 9
    }
}
