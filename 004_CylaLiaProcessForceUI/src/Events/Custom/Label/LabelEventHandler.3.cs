/*
 * Handles button presses on the "DORBEFEN_Label" form so a file can be moved between disk and a
 * blob stored for the label record. Both buttons rebuild an ILabel document from the form's
 * current values and use its Code and UdoTableName as the blob key: browseBtn uploads a chosen
 * file, and saveBtn writes the stored blob into a chosen folder. Separately, status changes of
 * each form clear its "FileNameDs" user data source, except the first change seen for that form
 * UID, which is tracked in a static dictionary shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.IO;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools.Blob;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using CylaLia.ProcessForce.Tools.WindowsDialog;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    internal class LabelEventHandler: ApplicationItemEvent
    {
        public LabelEventHandler(): base() {}

        /// <summary>
        /// Both branches report any exception on the status bar instead of letting it propagate,
        /// and they return early when a required field is empty.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "browseBtn")
            {
                try
                {
                    var itemEventForm = itemEvent.CurrentForm;
                    var Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ldtLabel) as ILabel;
                    (Document as UIUDOBean).LoadFromForm(itemEventForm);

                    // The blob is keyed by Code, so a record without one cannot receive an upload.
                    if (string.IsNullOrEmpty(Document.Code))
                    {
                        StatusBarTools.DisplayMessage(@"DORBEFEN_Label_CodeIsMissingError");
                        return;
                    }

                    var fileName = FileDialog.ShowFileDialog();
                    // An empty path means the dialog was cancelled, and then nothing is uploaded
                    // or written back.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // After the upload, the document is written back onto the form.
                        BlobManager.LoadBlobFromFile(string.Empty, ConnectionHolder.Company, Document.Code, Document.UdoTableName, fileName);
                        (Document as UIUDOBean).LoadToForm(itemEventForm);
                    }

                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage(@"DORBEFEN_Label_FileUploadException",ex.Message);
                }
            }

            if (itemEvent.ItemUID == "saveBtn")
            {
                try
                {
                    var itemEventForm = itemEvent.CurrentForm;
                    var Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ldtLabel) as ILabel;
                    (Document as UIUDOBean).LoadFromForm(itemEventForm);

                    // DS_FileName supplies the output file name, so without it there is nothing to
                    // save.
                    if (string.IsNullOrEmpty(Document.DS_FileName))
                    {
                        StatusBarTools.DisplayMessage(@"DORBEFEN_Label_FileNotExistsError");
                        return;
                    }

                    var folderBrowserDialog = new FolderDialogInitializer();
                    folderBrowserDialog.InitializeFolderBrowserDialog();
                    var fileName = folderBrowserDialog.SelectedPath;
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // Only the file-name part of DS_FileName is kept: "C:\labels\a.prn" with
                        // folder "D:\out" gives "D:\out\a.prn".
                        fileName = Path.Combine(fileName, Path.GetFileName(Document.DS_FileName));
                        BlobManager.SaveBlobToFile(fileName, BlobManager.GetBlobData(string.Empty, ConnectionHolder.Company, Document.Code, Document.UdoTableName));
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage(@"DORBEFEN_Label_SaveFileException",ex.Message);
                }
            }
        }
        #region Additional handlers

        /// <summary>
        /// The first status change of a form only flips its flag to false. Every later change
        /// clears "FileNameDs".
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var formUniqeId = menuEvent.CurrentForm.UniqueID;
            if (!formInitializingDictionary.ContainsKey(formUniqeId))
                formInitializingDictionary.Add(formUniqeId, true);
            if (!formInitializingDictionary[formUniqeId])
            {
                try
                {
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage(@"DORBEFEN_Label_UdsClearException", ex.Message);
                }
            }
            else
                formInitializingDictionary[formUniqeId] = false;
        }

        #endregion
        /// <summary>
        /// Maps form UniqueID to whether its first status change is still pending. Entries are only
        /// added, never removed.
        /// </summary>
        private static Dictionary<string, bool> formInitializingDictionary = new Dictionary<string, bool>();

        /// <summary>
        /// Only events from forms whose FormTypeEx is "DORBEFEN_Label" are accepted.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Label";
        }
    }


} //end of namespace ProcessForce.UI.Events.Custom.Label
