using System;

namespace VelroRen.Module.TCCP.FileTransfer.Model
{
    /// <summary>
    /// One file dragged out of the phone. The name may carry path segments, and only the last one
    /// is used locally. saveDir is joined to the file name by plain concatenation, so it needs a
    /// trailing separator.
    /// </summary>
    class DownloadTask
    {
        /// <summary>
        /// 下载的完整url地址
        /// </summary>
        public string uri { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 文件 ext
        /// </summary>
        public string format { get; set; }

        /// <summary>
        /// android暂时只有1或者2，1是transferable & openable, 2是openable
        /// </summary>
        public int type { get; set; }

        /// <summary>
        /// 拖出的单个文件属于的包名
        /// </summary>
        public string packageName { get; set; }

        /// <summary>
        /// 文件保存目录，如果选了文件夹 + 新建文件夹，用Path.combine(dialog.FolderName, textBoxKeyFile.Text.Trim())
        ///             如果选文件夹，用dialog.FolderName
        ///             如果是工作目录用Directory.GetCurrentDirectory()
        /// </summary>
        public string saveDir { get; set; }

        /// <summary>
        /// 文件Id
        /// </summary>
        public string id { get; set; }

        public DownloadTask(
            string uri,
            string name,
            string format,
            int type,
            string packageName,
            string saveDir,
            string id)
        {
            this.uri = uri;
            this.name = name;
            this.format = format;
            this.type = type;
            this.packageName = packageName;
            this.saveDir = saveDir;
            this.id = id;
        }
    }
}
