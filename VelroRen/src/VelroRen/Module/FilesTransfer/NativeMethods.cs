/*
 * Wraps Windows shell, file-system and clipboard calls used around file transfers.
 * OpenFolderAndSelectFiles turns paths into shell item ID lists with ILCreateFromPath and hands
 * them to SHOpenFolderAndSelectItems, throwing on the first failure. DeleteFilePath relies on the
 * recursive DeleteDirectory and then recreates the folder. CopysFileToClipboard puts paths on the
 * clipboard. IShellLinkW and WIN32_FIND_DATAW describe the shell link COM contract.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using ObreRen.Utils;

namespace VelroRen.Module.FilesTransfer
{
    internal static class NativeMethods
    {
        #region Interop

        #region Methods

        [DllImport("shell32.dll", ExactSpelling = true)]
        public static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl, [In][MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, uint dwFlags);

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr ILCreateFromPath([MarshalAs(UnmanagedType.LPTStr)] string pszPath);

        public static void OpenFolderAndSelectFiles(string folder, params string[] filesToSelect)
        {
            folder = folder.Replace(@"/", @"\");
            filesToSelect = filesToSelect.Select(f => f.Replace(@"/", @"\")).ToArray();

            var fileItem = ILCreateFromPath(folder);
            if (fileItem == IntPtr.Zero)
            {
                throw new Exception("ILCreateFromPath failed for folder: " + folder);
            }

            // One ID list is built per file, in input order. A zero result for any file throws at
            // once, so no Explorer window opens unless every path resolved.
            IntPtr[] allItems = new IntPtr[filesToSelect.Length];
            for (int i = 0; i < filesToSelect.Length; i++)
            {
                allItems[i] = ILCreateFromPath(filesToSelect[i]);
                if (allItems[i] == IntPtr.Zero)
                {
                    throw new Exception("ILCreateFromPath failed for file: " + filesToSelect[i]);
                }
            }

            // The count passed is the array length and the flags are 0. Any result other than 0
            // (S_OK) is raised as an exception carrying the returned code.
            var open_result = SHOpenFolderAndSelectItems(fileItem, (uint)allItems.Length, allItems, 0);
            if (open_result != 0)
            {
                throw new Exception("SHOpenFolderAndSelectItems failed with error code: " + open_result);
            }

            ReleaseComObject(fileItem);
            ReleaseComObject(allItems);
        }

        /// <summary>
        /// Only arguments that Marshal.IsComObject reports as COM objects are released; null
        /// entries and other values are skipped.
        /// </summary>
        private static void ReleaseComObject(params object[] comObjs)
        {
            foreach (object comObj in comObjs)
            {
                if (comObj != null && Marshal.IsComObject(comObj))
                {
                    Marshal.ReleaseComObject(comObj);
                }
            }
        }

        /// <summary>
        /// Works depth first. Files are set to Normal, which clears read-only so File.Delete does
        /// not refuse them, and then deleted. Each subdirectory is emptied recursively, and only
        /// then is the now empty directory removed with recursive set to false, which would throw
        /// if anything were left.
        /// </summary>
        public static void DeleteDirectory(string target_dir)
        {
            string[] files = System.IO.Directory.GetFiles(target_dir);
            string[] dirs = System.IO.Directory.GetDirectories(target_dir);

            foreach (string file in files)
            {
                System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
                System.IO.File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            System.IO.Directory.Delete(target_dir, false);
        }

        /// <summary>
        /// Leaves an empty directory at FilePath: an existing tree is wiped and recreated, and a
        /// missing one is created. On IOException during the wipe it still tries to create the
        /// directory, so leftover items may remain; other exceptions propagate.
        /// </summary>
        public static void DeleteFilePath(string FilePath)
        {
            try
            {
                if (System.IO.Directory.Exists(FilePath))
                {
                    DeleteDirectory(FilePath);
                    System.IO.Directory.CreateDirectory(FilePath);
                }
                else
                {
                    System.IO.Directory.CreateDirectory(FilePath);
                }
            }
            catch (System.IO.IOException)
            {
                System.IO.Directory.CreateDirectory(FilePath);
            }
        }

        public static void CopysFileToClipboard(string[] FileNames)
        {
            try
            {
                // Paths go on the clipboard as a string array in the FileDrop format, and copy set
                // to true keeps them there after this process exits.
                var dataObject = new DataObject();
                dataObject.SetData(DataFormats.FileDrop, FileNames);
                Clipboard.SetDataObject(dataObject, true);
            }
            catch (ExternalException)
            {
                // A clipboard held by another process surfaces as ExternalException. It is logged
                // through Log.D and swallowed, so the caller is not told the copy failed.
                Log.D("ExternalException");
            }
        }

        #endregion

        // IShellLinkW COM interface to retrieve icon location and other shortcut info
        #region Structs

        [Serializable]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        [BestFitMapping(false)]
        public struct WIN32_FIND_DATAW
        {
            public uint dwFileAttributes;
            public FILETIME ftCreationTime;
            public FILETIME ftLastAccessTime;
            public FILETIME ftLastWriteTime;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public uint dwReserved0;
            public uint dwReserved1;

            /// <summary>
            /// Sequential Unicode layout with fixed inline character buffers of 260 and 14 chars,
            /// so the struct can be passed by ref to GetPath.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }

        #endregion

        /// <summary>
        /// ComImport interface bound to this IID. With IUnknown-based dispatch, methods map to
        /// vtable slots by declaration order, so members must not be reordered, added or removed in
        /// between.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
         Guid("000214F9-0000-0000-C000-000000000046")]
        public interface IShellLinkW
        {
            /// <summary>
            /// PreserveSig returns the HRESULT as an int instead of throwing, and string outputs
            /// fill a caller-sized StringBuilder whose capacity is passed as cch.
            /// </summary>
            [PreserveSig]
            int GetPath(StringBuilder pszFile, int cch, [In, Out] ref WIN32_FIND_DATAW pfd, uint fFlags);

            [PreserveSig]
            int GetIDList(out IntPtr ppidl);

            [PreserveSig]
            int SetIDList([In] ref IntPtr pidl);

            [PreserveSig]
            int GetDescription(StringBuilder pszName, int cch);

            [PreserveSig]
            int SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);

            [PreserveSig]
            int GetWorkingDirectory(StringBuilder pszDir, int cch);

            [PreserveSig]
            int SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);

            [PreserveSig]
            int GetArguments(StringBuilder pszArgs, int cch);

            [PreserveSig]
            int SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);

            [PreserveSig]
            int GetHotkey(out ushort pwHotkey);

            [PreserveSig]
            int SetHotkey(ushort wHotkey);

            [PreserveSig]
            int GetShowCmd(out int piShowCmd);

            [PreserveSig]
            int SetShowCmd(int iShowCmd);

            [PreserveSig]
            int GetIconLocation(StringBuilder pszIconPath, int cch, out int piIcon);

            [PreserveSig]
            int SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);

            [PreserveSig]
            int SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, uint dwReserved);

            [PreserveSig]
            int Resolve(IntPtr hwnd, uint fFlags);

            [PreserveSig]
            int SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }

        #endregion
    }
}
