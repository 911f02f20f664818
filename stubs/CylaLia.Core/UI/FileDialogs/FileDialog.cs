// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The file and folder pickers the screens open: a WinForms dialog shown on a thread of its own
// (dialogs need a single-threaded apartment, which the client's event thread is not); the chosen
// path, or an empty string when the user cancels.

using System;
using System.Threading;
using System.Windows.Forms;

namespace CylaLia.Core.UI.FileDialogs
{
    public static partial class FileDialog
    {
        public static string ShowFileDialog()
        {
            return Show(() =>
            {
                using (var dialog = new OpenFileDialog())
                {
                    return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : string.Empty;
                }
            });
        }

        public static string ShowFolderBrowser()
        {
            return Show(() =>
            {
                using (var dialog = new FolderBrowserDialog())
                {
                    return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : string.Empty;
                }
            });
        }

        private static string Show(Func<string> dialog)
        {
            string path = string.Empty;
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    path = dialog();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                throw error;
            }
            return path;
        }
    }
}
