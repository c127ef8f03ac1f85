/*
 * Data shape for a drag event: an event type, a package name and a list of dragged items, each
 * with size, format, name, thumbnail, type, URI, optional text content and ID.
 */
using System.Collections.Generic;

namespace VelroRen.Module.TCCP.Models.Local
{
    public class DragEventModel
    {
        public List<DragEvent> contents { get; set; }
        public int type { get; set; }
        public string packageName { get; set; }

        public class DragEvent
        {
            /// <summary>
            /// textContent is not a constructor parameter, so it stays null until set separately.
            /// The class has no parameterless constructor.
            /// </summary>
            public DragEvent(long fileSize, string format, string name, string thumbnail, int type, string uri, string id)
            {
                this.fileSize = fileSize;
                this.format = format;
                this.name = name;
                this.thumbnail = thumbnail;
                this.type = type;
                this.uri = uri;
                this.id = id;
            }
            /// <summary>
            /// fileSize is a long, so sizes above the Int32 range fit.
            /// </summary>
            public long fileSize { get; set; }
            public string format { get; set; }
            public string name { get; set; }
            public string thumbnail { get; set; }
            public int type { get; set; }
            public string uri { get; set; }
            public string textContent { get; set; }
            public string id { get; set; }
        }
    }
}
