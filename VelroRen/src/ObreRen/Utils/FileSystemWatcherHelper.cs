using System.Collections.Generic;
using System.IO;

namespace ObreRen.Utils
{
    /// <summary>
    /// Watches every ready drive for files matching a filter (the drag marker files the cast
    /// window leaves when a drag out of the phone ends) and reports each one created or changed.
    /// </summary>
    public class FileSystemWatcherHelper
    {
        public static FileSystemWatcherHelper Instance { get; } = new FileSystemWatcherHelper();

        public delegate void FileModifyDetecedHandler(string fullPath);
        public event FileModifyDetecedHandler OnFileModifyDeteced;

        private readonly List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();

        private FileSystemWatcherHelper() { }

        public void StartWatcher(string filter)
        {
            lock (watchers)
            {
                if (watchers.Count > 0)
                {
                    return;
                }
                foreach (var drive in Directory.GetLogicalDrives())
                {
                    if (!Directory.Exists(drive))
                    {
                        continue;
                    }
                    var watcher = new FileSystemWatcher(drive, filter)
                    {
                        NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite,
                        IncludeSubdirectories = true
                    };
                    watcher.Created += OnChanged;
                    watcher.Changed += OnChanged;
                    watcher.EnableRaisingEvents = true;
                    watchers.Add(watcher);
                }
            }
        }

        public void StopWatcher()
        {
            lock (watchers)
            {
                foreach (var watcher in watchers)
                {
                    watcher.Dispose();
                }
                watchers.Clear();
            }
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            OnFileModifyDeteced?.Invoke(e.FullPath);
        }
    }
}
