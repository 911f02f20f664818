/*
 * Handles item-press and form-status events on label forms. The browse button reads the label from
 * the form, requires a code, lets the user pick a file, stores that file as blob data under the
 * label's code and table, and reloads the form. The save button requires a stored file name, asks
 * for a folder, and writes the label's blob data there under that name. On form status changes, a
 * flag kept per form ID skips the first change and clears the file-name data source on each later
 * one. Failures are shown on the status bar instead of being thrown.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.FileDialogs;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Label;
    using CylaLia.ProcessForce.Tools.WindowsDialog;
    using SAPbouiCOM;
    using System.Collections.Generic;
    using System.IO;

    [EnableEvent("DORBEFEN_Label")]
    internal class LabelEventHandler : ApplicationItemEvent
    {
        public LabelEventHandler()
        {
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "browseBtn")
            {
                try
                {
                    Form frm = itemEvent.CurrentForm;
                    // A new label object is filled from the current form, so the checks below see
                    // the form's present values.
                    ILabel l = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptLabel) as ILabel;
                    (l as UIUDOBean).LoadFromForm(frm);
                    // The blob is keyed by the label's code, so without a code the method stops
                    // before any file dialog opens.
                    if (string.IsNullOrEmpty(l.Code))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_Label_CodeIsMissingError");
                        return;
                    }

                    string fileName = FileDialog.ShowFileDialog();
                    // An empty file name leaves both the blob and the form unchanged.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        CylaLia.Core.DI.Tools.Blob.BlobManager.LoadBlobFromFile(string.Empty, CylaLia.Core.Connection.ConnectionHolder.Company, l.Code, l.UdoTableName, fileName);
                        (l as UIUDOBean).LoadToForm(frm);
                    }
                }
                catch (System.Exception ex)
                {
                    // The exception message is passed along with the message key, so the user sees
                    // the underlying cause.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Label_FileUploadException", ex.Message);
                }
            }

            if (itemEvent.ItemUID == "saveBtn")
            {
                try
                {
                    Form frm = itemEvent.CurrentForm;
                    ILabel l = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptLabel) as ILabel;
                    (l as UIUDOBean).LoadFromForm(frm);
                    // Without a stored file name there is no name to save under, so the method
                    // stops before asking for a folder.
                    if (string.IsNullOrEmpty(l.DS_FileName))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_Label_FileNotExistsError");
                        return;
                    }

                    FolderDialogInitializer folderDialogInitializer = new FolderDialogInitializer();
                    folderDialogInitializer.InitializeFolderBrowserDialog();

                    string fileName = folderDialogInitializer.SelectedPath;
                    // An empty selected path skips the save.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // Only the file-name part of the stored path is kept, so a stored
                        // C:\in\a.pdf saved to D:\out becomes D:\out\a.pdf.
                        fileName = Path.Combine(fileName, Path.GetFileName(l.DS_FileName));
                        CylaLia.Core.DI.Tools.Blob.BlobManager.SaveBlobToFile(fileName, CylaLia.Core.DI.Tools.Blob.BlobManager.GetBlobData(string.Empty, CylaLia.Core.Connection.ConnectionHolder.Company, l.Code, l.UdoTableName));
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Label_SaveFileException", ex.Message);
                }
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            string formId = menuEvent.CurrentForm.UniqueID;
            // A form ID seen for the first time is marked true, so its first status change only
            // resets the flag to false.
            if (!formInitializingDictionary.ContainsKey(formId))
                formInitializingDictionary.Add(formId, true);

            if (!formInitializingDictionary[formId])
            {
                try
                {
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Label_UdsClearException", ex.Message);
                }
            }
            else
                formInitializingDictionary[formId] = false;
        }

        /// <summary>
        /// The dictionary is static, so all handler instances share these flags, and entries are
        /// never removed here.
        /// </summary>
        private static Dictionary<string, bool> formInitializingDictionary = new Dictionary<string, bool>();

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_Label reach this handler's events.
            return itemEvent.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
