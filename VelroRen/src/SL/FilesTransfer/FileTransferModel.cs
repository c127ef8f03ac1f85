/*
 * Shapes of the file-info JSON for a transfer request. type selects the handler, packageName and
 * each entry's uri, name, format and id go to the download call, and thumbnail feeds the preview.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using ObreRen.Utils;

namespace SL.FilesTransfer
{
    public class FileTransferRequestInfo
    {
        public int type { get; set; }
        public string packageName { get; set; }
        public List<FileRequestInfo> contents { get; set; }


    }

    public class FileRequestInfo
    {
        public string id;
        public int type { get; set; }

        public string thumbnail { get; set; }

        public string uri { get; set; }
        public string format { get; set; }

        public string name { get; set; }

        public long fileSize { get; set; }
        
        public string textContent { get; set; }


    }
}
