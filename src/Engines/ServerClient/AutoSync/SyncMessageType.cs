/*
 * What a SyncMessage tells its receiver.
 */
namespace UseFullFunctions.Engines.ServerClient.AutoSync
{
    public enum SyncMessageType
    {
        /// <summary>
        /// One chunk of a SyncClass's changed data.
        /// </summary>
        SingleDatasetChanged = 1,
    }
}
