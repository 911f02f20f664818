/*
 * Shows a Windows open-file dialog on a separate STA thread and hands the chosen file name back to
 * the calling thread. The dialog is owned by the main window of the first process matching a
 * configured name. InitializeFileDialog starts the thread and returns at once. The FilePath getter
 * then busy-waits on the volatile allowedToGet flag, which the dialog thread sets on every exit
 * path. The result is null when the dialog is cancelled or no matching process exists.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.Tools.WindowsDialog
{
    class FileDialogInitializer
    {
        private string filePath;
        private string initialDirectory;
        private string filter;
        private string processName;
        /// <summary>
        /// The dialog thread writes this flag and FilePath reads it in a spin loop. Being volatile
        /// keeps that loop seeing the update instead of a cached value.
        /// </summary>
        private volatile bool allowedToGet;

        public FileDialogInitializer(string language)
        {
            initialDirectory = "C:\\";
            filter = Translation.GetTranslatedMessage("DORBEFEN_AllFilesFilter");
            processName = "SAP Business One";
            allowedToGet = false;
        }

        public FileDialogInitializer(string initialDirectory, string filter, string processName)
        {
            this.initialDirectory = initialDirectory;
            this.filter = filter;
            this.processName = processName;
            allowedToGet = false;
        }

        public void InitializeFileDialog()
        {
            try
            {
                // A new Thread is in the Unstarted state, so it is set to STA, which
                // OpenFileDialog needs, and started. The caller does not wait for it.
                Thread thread = new Thread(DisplayFileDialog);
                if (thread.ThreadState == System.Threading.ThreadState.Unstarted)
                {
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
                else if (thread.ThreadState == System.Threading.ThreadState.Stopped)
                {
                    thread.Start();
                    thread.Join();
                }
            }
            catch (Exception) { }            
        }

        private void DisplayFileDialog()
        {
            try
            {
            OpenFileDialog dialog = new OpenFileDialog();

            // No matching process means no dialog, and FilePath then returns null.
            var processes = Process.GetProcessesByName(processName);
            if (processes.Length > 0)
            {
                // The first match's main window handle becomes the dialog's owner, so the dialog
                // is modal to that window.
                WindowWrapper owner = new WindowWrapper(processes[0].MainWindowHandle);

                dialog.Filter = filter;
                dialog.InitialDirectory = initialDirectory;
                if (dialog.ShowDialog(owner) == DialogResult.OK)
                {
                    filePath = dialog.FileName;
                    allowedToGet = true;
                    return;
                }
                else
                {
                    allowedToGet = true;
                    Application.ExitThread();
                }
            }
            }
            finally
            {
                // Sets the flag even when no process matched or the dialog threw, so a waiting
                // FilePath getter is released.
                allowedToGet = true;
            }
        }

        public string FilePath
        {
            get 
            {
                // Spins without sleeping until the dialog thread sets allowedToGet. Called before
                // InitializeFileDialog, this never returns, because only the dialog thread sets
                // the flag.
                while (!allowedToGet) { }
                return filePath; 
            }
        }

        // Wrapper to use the system process of SAP as the owner of our OpenFileDialog
        private class WindowWrapper : IWin32Window
        {
            private IntPtr _hwnd;

            public WindowWrapper(IntPtr handle)
            {
                _hwnd = handle;
            }

            public IntPtr Handle
            {
                get { return _hwnd; }
            }
        }
    }
}
