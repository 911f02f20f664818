/*
 * Shows a folder browser dialog rooted at My Computer on a separate STA thread and returns the
 * chosen folder to the calling thread. The dialog is owned by the main window of the first process
 * with a configured name. InitializeFolderBrowserDialog starts the thread and returns immediately.
 * SelectedPath then spins on the volatile allowedToGet flag, which the dialog thread's finally
 * block sets. Failures are rethrown as an Exception with a fixed message, either on the starting
 * thread or on the dialog thread.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.Tools.WindowsDialog
{
    class FolderDialogInitializer
    {
        private string selectedPath;
        private string processName;
        /// <summary>
        /// Volatile, so the spin in SelectedPath observes the write made on the dialog thread.
        /// </summary>
        private volatile bool allowedToGet;
        public FolderDialogInitializer()
        {
            processName = "SAP Business One";
            allowedToGet = false;
        }
        public FolderDialogInitializer(string processName)
        {
            this.processName = processName; 
            allowedToGet = false;
        }
        public void InitializeFolderBrowserDialog()
        {
            try
            {
                // New threads start Unstarted, so this branch sets STA, which FolderBrowserDialog
                // requires, and starts the thread without joining it.
                Thread thread = new Thread(DisplayFolderBrowserDialog);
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
            catch (Exception ex)
            {
                // Wraps any failure from creating or starting the thread under a fixed message,
                // keeping the original as the inner exception.
                throw new Exception("FolderBrowserDialog window could not be initialized.", ex);
            }
        }

        private void DisplayFolderBrowserDialog()
        {
            try
            {
                // The using block disposes the dialog on the dialog thread once it has closed.
                using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
                {

                // Matches by process name without extension; with no matching process no dialog is
                // shown and SelectedPath returns null or the earlier selection.
                Process[] processes = Process.GetProcessesByName(processName);
                if (processes.Length > 0)
                {
                    WindowWrapper owner = new WindowWrapper(processes[0].MainWindowHandle);

                    folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;

                    if (folderBrowserDialog.ShowDialog(owner) == DialogResult.OK)
                    {
                        // The path is stored before the volatile flag is set, so a reader that
                        // sees true also sees this path.
                        selectedPath = folderBrowserDialog.SelectedPath;
                        allowedToGet = true;
                    }
                    else
                    {
                        allowedToGet = true;
                        Application.ExitThread();
                    }
                }
                }
            }
            catch (Exception ex)
            {
                // Raised on the dialog thread, not on the thread that called
                // InitializeFolderBrowserDialog.
                throw new Exception("FolderBrowserDialog window could not be displayed.", ex);
            }
            finally
            {
                // Releases SelectedPath after either dialog result, or when no process matched and
                // no dialog was shown.
                allowedToGet = true;
            }
        }

        public string SelectedPath
        {
            get
            {
                // Spins until the dialog thread finishes, whether or not a dialog was shown.
                while (!allowedToGet) { }
                return selectedPath;
            }
        }

        // Wrapper to use the system process of SAP as the owner of our FolderBrowserDialog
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
