/*
 * Holds one queued outgoing file: its full path and the video port that TransferStart passes with
 * it to SendFile.
 */
namespace VelroRen.Module.TCCP.FileTransfer.Model
{
    class SendTask
    {
        /// <summary>
        /// 完整路径
        /// </summary>
        public string path { get; set; }

        public uint videoPort { get; set; }

        public SendTask(string path, uint videoPort)
        {
            this.path = path;
            this.videoPort = videoPort;
        }
    }
}
