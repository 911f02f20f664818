/*
 * Handles button presses and status changes on the label form. With browseBtn, a file the user
 * picks is stored as a blob under the label's Code in its UDO table. With saveBtn, that stored
 * blob is written into a folder the user picks, under the file name taken from DS_FileName. Both
 * buttons first build a label document from the form and stop with a status message when the value
 * they need is empty. A static dictionary keyed by form UniqueID lets the first status change of
 * each form pass untouched, while every later one clears FileNameDs.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools.Blob;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Label;
using CylaLia.ProcessForce.Tools.WindowsDialog;
using System;
using System.Collections.Generic;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    internal class LabelEventHandler : ApplicationItemEvent
    {
        #region Static Fields

        /// <summary>
        /// Value is true until the form's first status change has been seen, then false. It is
        /// shared by all handler instances because it is static.
        /// </summary>
        private static Dictionary<string, bool> formInitializingDictionary = new Dictionary<string, bool>();

        #endregion Static Fields

        #region Constructors

        public LabelEventHandler()
        {
        }

        #endregion Constructors

        #region Public Methods

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "browseBtn")
            {
                try
                {
                    var currentForm = itemEvent.CurrentForm;
                    var currentObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Label) as ILabel;
                    currentObject.LoadFromForm(currentForm);
                    // The blob is keyed by the label's Code, so nothing can be uploaded before the
                    // record has one.
                    if (string.IsNullOrEmpty(currentObject.Code))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_Label_CodeIsMissingError");
                        return;
                    }
                    var blobFilePath = FileDialog.ShowFileDialog();
                    // An empty path means no file was chosen, so nothing is uploaded.
                    if (!string.IsNullOrEmpty(blobFilePath))
                    {
                        BlobManager.LoadBlobFromFile(String.Empty, ConnectionHolder.Company, currentObject.Code, currentObject.UdoTableName, blobFilePath);
                        // Reloads the form from the document after the upload, so the form
                        // reflects the new file.
                        currentObject.LoadToForm(currentForm);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Label_FileUploadException", ex.Message);
                }
            }
            if (itemEvent.ItemUID == "saveBtn")
            {
                try
                {
                    var currentForm = itemEvent.CurrentForm;
                    var currentObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.Label) as ILabel;
                    currentObject.LoadFromForm(currentForm);
                    // An empty DS_FileName means no file is attached, so there is nothing to
                    // export.
                    if (string.IsNullOrEmpty(currentObject.DS_FileName))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_Label_FileNotExistsError");
                        return;
                    }
                    var filePath = new FolderDialogInitializer();
                    filePath.InitializeFolderBrowserDialog();
                    string savePath = filePath.SelectedPath;
                    if (!string.IsNullOrEmpty(savePath))
                    {
                        // Only the last segment of the stored name is kept. For example, folder
                        // C:\Out and DS_FileName D:\in\a.pdf give C:\Out\a.pdf.
                        savePath = System.IO.Path.Combine(savePath, System.IO.Path.GetFileName(currentObject.DS_FileName));
                        // The blob is read by Code and UdoTableName and written to the combined
                        // path.
                        CylaLia.Core.DI.Tools.Blob.BlobManager.SaveBlobToFile(savePath, BlobManager.GetBlobData(String.Empty, ConnectionHolder.Company, currentObject.Code, currentObject.UdoTableName));
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Label_SaveFileException", ex.Message);
                }
            }
        }

        /// <summary>
        /// First call for a form UID: the entry is added as true, the else branch sets it to false,
        /// and nothing is cleared. Every later call for that UID clears FileNameDs.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            string formUID = menuEvent.CurrentForm.UniqueID;
            if (!formInitializingDictionary.ContainsKey(formUID))
            {
                formInitializingDictionary.Add(formUID, true);
            }
            if (!formInitializingDictionary[formUID])
            {
                try
                {
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = String.Empty;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Label_UdsClearException", ex.Message);
                }
            }
            else
            {
                formInitializingDictionary[formUID] = false;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Same form type filter as the data event handler.
            return itemEvent.FormTypeEx == "DORBEFEN_Label";
        }

        #endregion Public Methods
    }
}
