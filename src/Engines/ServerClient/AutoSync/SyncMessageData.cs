/*
 * Carries one chunk of a SyncClass transfer: the sender's manager and class ids, the chunk's
 * 1-based number, the total chunk count and the chunk's bytes.
 */
using UseFullFunctions.Misc;
namespace UseFullFunctions.Engines.ServerClient.AutoSync
{
    [System.Serializable]
    public class SyncMessageData
    {
        public SyncMessageData()
        {
        }

        /// <summary>
        /// From which Class this message was sent.
        /// </summary>
        public string SyncClassId;
        public int SyncManagerId;
        public int CurrentDataset;
        public int MaxDataset;
        public byte[] DatasetBytes;
    }
}
