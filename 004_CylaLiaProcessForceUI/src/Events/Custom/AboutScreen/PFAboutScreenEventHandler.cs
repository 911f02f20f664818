/*
 * Handles button presses on the about screen: loading a diagnostic session from a zip file,
 * opening the diagnostic forms, copying or saving a text summary of version and licence values,
 * and opening the installation history. Each Windows Forms dialog and clipboard call runs on its
 * own STA thread, and the event thread joins that thread, so the handler blocks until the user
 * closes the dialog. GetFormData builds the summary from the form's user data sources and releases
 * each COM object it reads.
 */
using System;
using System.Linq;
using SAPbouiCOM;
using System.IO;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using System.Runtime.InteropServices;
using System.Threading;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Menu.UnifiedMenu;
using CylaLia.Core.UI.Menu.UnifiedMenu.Descriptors;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Forms;
namespace CylaLia.ProcessForce.UI.Events.Custom.AboutScreen
{
    [EnableEvent("AboutScreen")]
    public class PFAboutScreenEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Shows an open-file dialog for a zip package. On OK it builds a PFUIDebugSession from the
        /// chosen path, registers it with DiagnosticManager and opens the CT_Debug form. Join makes
        /// the caller wait until the dialog is closed and the form has been dispatched.
        /// </summary>
        private void LoadDebugPackage()
        {           
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                // The minimized TopMost owner form keeps the dialog from opening behind the client
                // window, and both are disposed when the thread body ends.
                using (System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog())
                using (System.Windows.Forms.Form owner = new System.Windows.Forms.Form { TopMost = true, WindowState = System.Windows.Forms.FormWindowState.Minimized })
                {
                openFileDialog1.FileName = "ProcessForceDiagSession.zip";
                openFileDialog1.Filter = "Zip files (*.zip)| *.zip";
                openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                openFileDialog1.RestoreDirectory = true;
               
                openFileDialog1.Multiselect = false;
                if (openFileDialog1.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // The same first argument is passed here and to AddsDebugSession, so the
                        // session is registered under the key it was built with.
                        Diagnostics.PFUIDebugSession session = new Diagnostics.PFUIDebugSession(string.Empty, openFileDialog1.FileName);
                        Core.Diagnostics.DiagnosticManager.AddsDebugSession(string.Empty, session);
                        Core.UI.Forms.FormDispatcher.Dispatch("CT_Debug").LoadForm();
                    }
                    catch (Exception ex)
                    {
                        // The exception is caught inside the thread because an unhandled exception
                        // on a worker thread would end the whole process rather than reach the
                        // event handler.
                        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showDialog: true, ex: ex);                        
                    }

                } 
                }
            });
            // Windows Forms common dialogs and the clipboard require a single-threaded apartment,
            // so the thread is set to STA before it starts.
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start(); thread.Join();
        }
        /// <summary>
        /// Selects the action by ItemUID. Load and Debug act without checking ActionSuccess, while
        /// btnClip, btnFile and btnInsHis act only when ActionSuccess is set. The two if-chains are
        /// separate, but since each tests a different UID, at most one branch runs per press.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnItemPressedAfter(FormUID, ref itemEvent);

                if (itemEvent.ItemUID == "Load")
                {
                    LoadDebugPackage();
                }
                else if (itemEvent.ItemUID == "Debug")
                {
                    Core.UI.Forms.FormDispatcher.Dispatch("CT_Diag").LoadForm();
                }

                if (itemEvent.ItemUID == "btnClip" && itemEvent.ActionSuccess)
                {
                    // The summary is read on the event thread before the worker starts, so the
                    // worker only touches a plain string and never the form's COM objects.
                    string data = GetFormData(ref itemEvent);
                    // Holds any clipboard failure so it can be reported on the calling thread once
                    // the worker has finished.
                    Exception threadEx = null;
                    Thread copyThread = new Thread(() =>
                    {
                       
                        try
                        {
                            System.Windows.Forms.Clipboard.SetText(data);
                        }
                        catch (Exception ex)
                        {
                            threadEx = ex;
                        }
                        
                    });
                    copyThread.SetApartmentState(System.Threading.ApartmentState.STA);
                    copyThread.Start();
                    // Join must come before threadEx is read; otherwise the worker might not yet
                    // have stored its exception.
                    copyThread.Join();
                    if (threadEx != null)
                        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(threadEx.Message, showDialog: true, ex: threadEx);
                    
                    
                }
                else if (itemEvent.ItemUID == "btnFile" && itemEvent.ActionSuccess)
                {
                    string data = GetFormData(ref itemEvent);

                    System.Threading.Thread thread = new System.Threading.Thread(() =>
                    {
                        using (System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog())
                        using (System.Windows.Forms.Form owner = new System.Windows.Forms.Form { TopMost = true, WindowState = System.Windows.Forms.FormWindowState.Minimized })
                        {

                        saveFileDialog1.FileName = "ProcessForceInfo.txt";
                        saveFileDialog1.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                        saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                        saveFileDialog1.RestoreDirectory = true;                        
                        if (saveFileDialog1.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
                        {

                            try
                            {
                            // StreamWriter created from a path replaces any existing file.
                            // WriteLine adds a trailing newline after the summary.
                            using (StreamWriter outfile = new StreamWriter(saveFileDialog1.FileName))
                            {
                                outfile.WriteLine(data);
                            }
                            }
                            catch (Exception ex)
                            {
                                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showDialog: true, ex: ex);
                            }


                        }
                        }
                    });
                    thread.SetApartmentState(System.Threading.ApartmentState.STA);
                    thread.Start(); thread.Join();
                }
                else if (itemEvent.ItemUID == "btnInsHis" && itemEvent.ActionSuccess)
                {
                    // The form returned by LoadForm is passed straight to LoadHistory so that it
                    // can fill in the history.
                    Forms.Custom.AboutScreen.PFInstallationHistoryForm.LoadHistory(FormDispatcher.Dispatch("DORBEFEN_InstallationHistory").LoadForm());
                }

            }            
            catch (Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// Joins the user data source values into five lines. For example, PFVer "10.0" and PFBuild
        /// "15" give "10.0 | Build (server): 15". This is followed by lines for "Db Version: … | Db
        /// Server: …", "SAP: … | Inst. No.: …", "CT Key: …" and "Trial: …". Any exception returns
        /// an empty string, so the copy and save actions then write empty text.
        /// </summary>
        private string GetFormData(ref PItemEvent itemEvent)
        {
            DataSource sources=null;
            UserDataSources us = null;
            UserDataSource ds = null;
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                sources = form.DataSources;
                us = sources.UserDataSources;
                ds = us.Item("PFVer");
                string data = ds.ValueEx;
                // Each item is released as soon as its value has been read, because ds is
                // reassigned to the next item, and only the last reference is left for the finally
                // block.
                Marshal.ReleaseComObject(ds);
                ds = us.Item("PFBuild");
                string buildString = " | Build (server): " + ds.ValueEx;
                Marshal.ReleaseComObject(ds);
                ds = us.Item("CurrAdnVer");
                string adonVerString = System.Environment.NewLine + "Db Version: " + ds.ValueEx;
                Marshal.ReleaseComObject(ds);
                ds = us.Item("DbSer");
                string serVerString = " | Db Server: " + ds.ValueEx;
                Marshal.ReleaseComObject(ds);
                ds = us.Item("SAPVer");
                string sapVerString = System.Environment.NewLine + "SAP: " + ds.ValueEx;
                Marshal.ReleaseComObject(ds);
                ds = us.Item("instNum");
                string instNumString = " | Inst. No.: " + ds.ValueEx;
                Marshal.ReleaseComObject(ds);
                ds = us.Item("HrdKey");
                string hrdKeyString = System.Environment.NewLine + "CT Key: " + ds.ValueEx;
                Marshal.ReleaseComObject(ds);
                ds = us.Item("TrialDays");
                string TdString = System.Environment.NewLine + "Trial: " + ds.ValueEx;
                Marshal.ReleaseComObject(ds);
                return data + buildString+adonVerString+serVerString+sapVerString+instNumString+hrdKeyString+TdString;
            }
            catch (Exception)
            {
                return String.Empty;
            }
            finally
            {
                // Runs on both success and failure, releasing the last item read together with the
                // containers it came from.
                Core.DI.Tools.Memory.ReleaseComObject(ds, us, sources,form);                
            }
        }

        /// <summary>
        /// Returns true for every item event on this form, whatever the item or event type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return true;
        }
    }
}
