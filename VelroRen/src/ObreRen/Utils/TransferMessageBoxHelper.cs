/*
 * Singleton that keeps at most one transfer progress window per direction, incoming and outgoing,
 * and routes task, progress and round updates to the matching window. AddNewTask opens a window
 * through Show when none exists. Otherwise it adds the count to the open window and makes it
 * visible again. A window's close callback clears its field, so the next AddNewTask opens a fresh
 * one. Dismiss closes the window itself and unhooks the callback. RefreshProgress and NewRound do
 * nothing while a direction has no window.
 */
using System;
using System.Windows;
using VelroRen.Module.FilesTransfer.TransferMessageBox;

namespace ObreRen.Utils
{
    public class TransferMessageBoxHelper
    {
        public enum IN_OR_OUT
        {
            IN,
            OUT
        }

        private static TransferMessageBoxHelper _instance = null;
        private static readonly object obj = new object();

        /// <summary>
        /// Null whenever no window of that direction is open; every method tests for that before
        /// using it.
        /// </summary>
        private TransferMessageBox _transferOutMessageBox;
        private TransferMessageBox _transferInMessageBox;

        public static TransferMessageBoxHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new TransferMessageBoxHelper();
                        }
                    }
                }

                return _instance;
            }
        }

        private TransferMessageBoxHelper()
        {
        }

        /// <summary>
        /// Always builds a new window starting at index 1 of totalCount and overwrites the field
        /// without closing any earlier window. AddNewTask calls it only when the field is null.
        /// </summary>
        public void Show(IN_OR_OUT inOut, int totalCount)
        {
            if (inOut == IN_OR_OUT.IN)
            {
                _transferInMessageBox = new TransferMessageBox(1, totalCount, inOut);
                _transferInMessageBox.ShowInTaskbar = false;
                _transferInMessageBox.OnCloseCallback += MessageBox_In_OnCloseCallback;
                _transferInMessageBox.Show();
            }
            else
            {
                _transferOutMessageBox = new TransferMessageBox(1, totalCount, inOut);
                _transferOutMessageBox.ShowInTaskbar = false;
                _transferOutMessageBox.OnCloseCallback += MessageBox_Out_OnCloseCallback;
                _transferOutMessageBox.Show();
            }
        }
        
        private void MessageBox_Out_OnCloseCallback()
        {
            _transferOutMessageBox = null;
        }

        private void MessageBox_In_OnCloseCallback()
        {
            _transferInMessageBox = null;
        }

        /// <summary>
        /// Example: with no outgoing window, AddNewTask(OUT, 3) opens one for 3 tasks. A later
        /// AddNewTask(OUT, 2) while it is still open passes 2 to that window instead of creating
        /// another.
        /// </summary>
        public void AddNewTask(IN_OR_OUT inOut, int count)
        {
            if (inOut == IN_OR_OUT.IN)
            {
                if (_transferInMessageBox == null)
                {
                    Show(inOut, count);
                }
                else
                {
                    _transferInMessageBox?.AddNewTask(count);
                    
                    if (_transferInMessageBox?.Visibility != Visibility.Visible)
                    {
                        // A hidden window is shown again; any exception raised while setting
                        // Visibility is ignored.
                        try
                        {
                            _transferInMessageBox.Visibility = Visibility.Visible;
                        }
                        catch (Exception) { }
                    }
                }
            }
            else
            {
                if (_transferOutMessageBox == null)
                {
                    Show(inOut, count);
                }
                else
                {
                    _transferOutMessageBox?.AddNewTask(count);

                    if (_transferOutMessageBox?.Visibility != Visibility.Visible)
                    {
                        try
                        {
                            _transferOutMessageBox.Visibility = Visibility.Visible;
                        }
                        catch (Exception) { }
                    }
                }
            }
        }

        public void RefreshProgress(IN_OR_OUT inOut, int progress)
        {
            if (inOut == IN_OR_OUT.IN)
            {
                _transferInMessageBox?.RefreshProgress(progress);
            }
            else
            {
                _transferOutMessageBox?.RefreshProgress(progress);
            }
        }

        public void NewRound(IN_OR_OUT inOut)
        {
            if (inOut == IN_OR_OUT.IN)
            {
                _transferInMessageBox?.AutoIncreaseCurrentIndex();
            }
            else
            {
                _transferOutMessageBox?.AutoIncreaseCurrentIndex();
            }
        }

        /// <summary>
        /// Close runs before the callback is removed, so if the window raises OnCloseCallback while
        /// closing, both paths set the field to null and it ends up null either way.
        /// </summary>
        public void Dismiss(IN_OR_OUT inOut)
        {
            Log.D("关闭文件传输对话框 {0}", inOut);
            if (inOut == IN_OR_OUT.IN)
            {
                if (_transferInMessageBox != null)
                {
                    _transferInMessageBox.Close();
                    _transferInMessageBox.OnCloseCallback -= MessageBox_In_OnCloseCallback;
                    _transferInMessageBox = null;
                }
                
            }
            else
            {
                if (_transferOutMessageBox != null)
                {
                    _transferOutMessageBox.Close();
                    _transferOutMessageBox.OnCloseCallback -= MessageBox_Out_OnCloseCallback;
                    _transferOutMessageBox = null;
                }
            }
        }
    }
}
