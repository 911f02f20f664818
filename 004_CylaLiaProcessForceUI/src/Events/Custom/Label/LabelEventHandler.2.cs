/*
 * Handles button presses on the label form and its status changes. The browse button loads a
 * chosen file into the label record's blob, then refreshes the form from the record. The save
 * button writes the stored blob to a chosen folder under the record's file name. A static per-form
 * flag skips clearing the "FileNameDs" data source on a form's first status change and clears it
 * on each later one. HandleEvent reports whether an item event belongs to the "DORBEFEN_Label"
 * form type.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools.Blob;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using CylaLia.ProcessForce.Tools.WindowsDialog;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    class LabelEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "browseBtn")
                {
                    try
                    {
                        Form f = itemEvent.CurrentForm;
                        // Builds an empty label document and fills it from the current form, so
                        // Code and UdoTableName reflect what the user sees.
                        var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;

                        (doc as UIUDOBean).LoadFromForm(f);

                        // The blob is stored under the record's Code, so without one there is no
                        // key to store it against and the upload stops with a status message.
                        if (string.IsNullOrEmpty(doc.Code))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Label_CodeIsMissingError");
                            return;
                        }

                        string fileName = FileDialog.ShowFileDialog();

                        // An empty result means the dialog returned no file, and nothing is loaded
                        // or refreshed.
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            // After the file is stored for this Code and table, the document is
                            // written back to the form so the form shows the updated record.
                            BlobManager.LoadBlobFromFile(string.Empty, ConnectionHolder.Company, doc.Code, doc.UdoTableName, fileName);
                            (doc as UIUDOBean).LoadToForm(f);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures in the upload show on the status bar with the exception message
                        // and are not rethrown.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Label_FileUploadException", new object[] { ex.Message });
                    }
                }
                if (itemEvent.ItemUID == "saveBtn")
                {
                    try
                    {
                        Form f = itemEvent.CurrentForm;
                        var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                        (doc as UIUDOBean).LoadFromForm(f);

                        // DS_FileName supplies the output file name, so a record with no stored
                        // file name cannot be saved and the export stops.
                        if (string.IsNullOrEmpty(doc.DS_FileName))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Label_FileNotExistsError");
                            return;
                        }
                        var dialog = new FolderDialogInitializer();
                        dialog.InitializeFolderBrowserDialog();
                        var path = dialog.SelectedPath;

                        if (!string.IsNullOrEmpty(path))
                        {
                            // Only the file-name part of DS_FileName is kept, so folder "Out" and
                            // a stored "sub\label.txt" give "Out\label.txt".
                            path = System.IO.Path.Combine(path, Path.GetFileName(doc.DS_FileName));
                            // The blob is read by Code and UdoTableName and written to the
                            // combined path.
                            BlobManager.SaveBlobToFile(path, BlobManager.GetBlobData(string.Empty, ConnectionHolder.Company, doc.Code, doc.UdoTableName));
                        }
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_Label_SaveFileException", new object[] { ex.Message });
                    }
                }


            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Static, so it is shared by every handler instance and keyed by form UniqueID; true means
        /// that form has not yet had a status change handled.
        /// </summary>
        static Dictionary<string, bool> formInitializingDictionary = new Dictionary<string, bool>();

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                {
                    string key = menuEvent.CurrentForm.UniqueID;
                    if (!formInitializingDictionary.ContainsKey(key))
                        formInitializingDictionary.Add(key, true);

                    // Trace: the first call for a form adds true, takes the else branch and sets
                    // false without clearing; every later call sees false and clears the data
                    // source.
                    if (formInitializingDictionary[key] == false)
                    {
                        try
                        {
                            menuEvent.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
                        }
                        catch (Exception exception)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_Label_UdsClearException", new object[] { exception.Message });
                        }
                    }
                    else
                        formInitializingDictionary[key] = false;
                    return;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for that exact form type.
                return (itemEvent.FormTypeEx == "DORBEFEN_Label");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
