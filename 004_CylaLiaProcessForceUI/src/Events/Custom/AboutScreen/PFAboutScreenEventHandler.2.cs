/*
 * Handles presses on three buttons of the about form. Two buttons build a text summary of the
 * form's version and licence values: one copies it to the clipboard, the other writes it to a file
 * the user picks. The third opens the installation history form. GetFormData reads named user data
 * sources one at a time and releases each COM object right after reading it. The clipboard and the
 * save dialog run on a new STA thread, and the event thread waits on Join until that thread
 * finishes.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.AboutScreen;
using SAPbouiCOM;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;


namespace CylaLia.ProcessForce.UI.Events.Custom.AboutScreen
{
    [CylaLia.Core.UI.Attributes.EnableEvent("AboutScreen")]
    public class PFAboutScreenEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after the press has been processed. Each branch acts only when ActionSuccess is
        /// true, so a failed press does nothing here.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnItemPressedAfter(FormUID, ref itemEvent);
            if (itemEvent.ItemUID == "btnClip" && itemEvent.ActionSuccess == true)
            {
                // The text is read on the event thread before the worker starts, because the
                // worker uses only the captured string. If reading fails, this is an empty string,
                // and Clipboard.SetText then throws; that message is shown below.
                string data = GetFormData(ref itemEvent);
                // The delegate captures this variable so the worker can hand its exception back,
                // and the message box is shown on the calling thread after Join.
                Exception threadEx = null;
                Thread staThread = new Thread(
                    delegate ()
                    {
                        try
                        {
                            Clipboard.SetText(data);
                        }
                        catch (Exception ex)
                        {
                            threadEx = ex;
                        }
                    });
                // Clipboard access needs an STA apartment. The state must be set before Start,
                // because SetApartmentState throws once the thread is running.
                staThread.SetApartmentState(ApartmentState.STA);
                staThread.Start();
                // Blocks until the clipboard call ends, so threadEx is read only after the worker
                // has finished writing it.
                staThread.Join();
                if (threadEx != null)
                {
                    System.Windows.Forms.MessageBox.Show(threadEx.Message);
                }
            }
            else if(itemEvent.ItemUID == "btnFile" && itemEvent.ActionSuccess == true)
            {
                string data = GetFormData(ref itemEvent);
                Thread staThread = new Thread(
                    delegate ()
                    {
                        SaveFileDialog dlg = new SaveFileDialog();
                        dlg.FileName = "ProcessForceInfo.txt";
                        dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                        dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                        dlg.RestoreDirectory = true;
                        // The dialog gets a TopMost, minimized window as its owner, instead of
                        // having no owner.
                        System.Windows.Forms.Form form = new System.Windows.Forms.Form
                        {
                           TopMost = true,
                           WindowState = FormWindowState.Minimized
                        };
                        var dialog = dlg.ShowDialog(form);
                        // If the user cancels, nothing is written and no message is shown.
                        if(dialog == DialogResult.OK)
                        {
                            try
                            {
                                // StreamWriter with a path overwrites an existing file, and the
                                // using block closes it. Write errors are caught inside the
                                // worker, so their message box is shown from that thread.
                                using(StreamWriter file = new StreamWriter(dlg.FileName))
                                {
                                    file.WriteLine(data);
                                }
                            }
                            catch (Exception ex)
                            {
                                System.Windows.Forms.MessageBox.Show(ex.Message);
                            }
                        }
                    });
                staThread.SetApartmentState(ApartmentState.STA);
                staThread.Start();
                // The event thread stays blocked for as long as the save dialog is open.
                staThread.Join();
            }else if(itemEvent.ItemUID == "btnInsHis" && itemEvent.ActionSuccess == true){
                // Loads a fresh form through the dispatcher and passes it to LoadHistory to fill.
                PFInstallationHistoryForm.LoadHistory(FormDispatcher.Dispatch("DORBEFEN_InstallationHistory").LoadForm());
            }
        }

        /// <summary>
        /// Joins eight user data source values, with labels, into four CRLF-separated lines. For
        /// example, PFVer "1.0" and PFBuild "200" give a first line of "1.0 | Build (server): 200".
        /// Any exception, such as a missing source name, makes the whole result an empty string.
        /// </summary>
        private string GetFormData(ref PItemEvent itemEvent)
        {
            DataSource dataSource = null;
            UserDataSources userSources = null;
            UserDataSource userSource = null;
            SAPbouiCOM.Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                dataSource = form.DataSources;
                userSources = dataSource.UserDataSources;
                userSource = userSources.Item("PFVer");
                string vvb = userSource.ValueEx;
                // Each item is released as soon as it is read, so at most one item reference is
                // held before the variable is reassigned.
                Marshal.ReleaseComObject(userSource);

                userSource = userSources.Item("PFBuild");
                string vvc = " | Build (server): " + userSource.ValueEx;
                Marshal.ReleaseComObject(userSource);

                userSource = userSources.Item("CurrAdnVer");
                string vvd = "\r\nDb Version: " + userSource.ValueEx;
                Marshal.ReleaseComObject(userSource);

                userSource = userSources.Item("DbSer");
                string vvf = " | Db Server: " + userSource.ValueEx;
                Marshal.ReleaseComObject(userSource);

                userSource = userSources.Item("SAPVer");
                string vvg = "\r\nSAP: " + userSource.ValueEx;
                Marshal.ReleaseComObject(userSource);

                userSource = userSources.Item("instNum");
                string vvh = " | Inst. No.: " + userSource.ValueEx;
                Marshal.ReleaseComObject(userSource);

                userSource = userSources.Item("HrdKey");
                string vvi = "\r\nCT Key: " + userSource.ValueEx;
                Marshal.ReleaseComObject(userSource);

                userSource = userSources.Item("TrialDays");
                string vvj = "\r\nTrial: " + userSource.ValueEx;
                Marshal.ReleaseComObject(userSource);

                return vvb + vvc + vvd + vvf + vvg + vvh + vvi + vvj;
            }
            catch (Exception)
            {
                return string.Empty;
            }
            finally
            {
                // Runs on success and on failure, releasing the remaining COM references,
                // including the form taken from the event.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userSource, userSources, dataSource, form);
            }
        }

        /// <summary>
        /// Returns true for every event passed to it.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return true;
        }
    }
}
