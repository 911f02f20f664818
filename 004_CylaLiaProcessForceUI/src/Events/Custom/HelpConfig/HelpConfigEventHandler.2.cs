/*
 * Handles item events of the help configuration form, whose matrix hlpFlsMtx is bound to the data
 * table helpCfgDt with columns for row number, form type, item unique ID and help file path.
 * Buttons export the table to CSV in a chosen folder, import a CSV into it, save it, or close the
 * form. Both choose-from-list events are cancelled and replaced. One writes a picked file path
 * into the row. The other opens the DataSelector form with item IDs for the row's form type,
 * keeping the row in rowNo so OnDataSelectionAfter can write the chosen ID back. After edits,
 * AddNewRow appends a blank row once the last row is complete, so a fresh line appears for input.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Tools.DataSelector;
using SAPbouiCOM;
using System;
using Form = SAPbouiCOM.Form;
using Connection = CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Events.Custom.HelpConfig;
using CylaLia.Core.UI.FileDialogs;

namespace CylaLia.ProcessForce.UI.Events.Custom.HelpConfig
{
    [EnableEvent("DORBEFEN_HelpConfig")]
    internal partial class HelpConfigEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Both branches catch exceptions raised inside them and show the message on the status bar
        /// instead of letting them escape the handler.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "expCsvBtn")
            {
                try
                {
                    var folderPath = FileDialog.ShowFolderBrowser();

                    if (!string.IsNullOrEmpty(folderPath))
                    {
                        var form = itemEvent.CurrentForm;
                        var matrix = form.Items.Item("hlpFlsMtx").Specific as Matrix;
                        var dataTable = form.DataSources.DataTables.Item("helpCfgDt");

                        // Copies unsaved matrix edits into helpCfgDt so the export contains what
                        // is on screen.
                        matrix.FlushToDataSource();

                        // ExportToCsv signals failure by returning false, and only then is the
                        // generic export error shown.
                        if (!HelpConfiguratorTools.ExportToCsv(folderPath, dataTable))
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_CsvExportError");
                        }
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_FolderSelectionException", new object[] { e.Message });
                }
            }
            else if (itemEvent.ItemUID == "impCsvBtn")
            {
                try
                {
                    // MessageBox returns the 1-based index of the pressed button, so only the
                    // first button (OK) goes on to the import; Cancel leaves the table untouched.
                    if (Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_ImportCsvQuestion"), 2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"), "") == 1)
                    {
                        var filePath = FileDialog.ShowFileDialog();

                        if (!string.IsNullOrEmpty(filePath))
                        {
                            var form = itemEvent.CurrentForm;
                            var dataTable = form.DataSources.DataTables.Item("helpCfgDt");
                            var matrix = form.Items.Item("hlpFlsMtx").Specific as Matrix;
                            // ImportCsvFile fills helpCfgDt directly and returns false on failure.
                            if (!HelpConfiguratorTools.ImportCsvFile(filePath, dataTable))
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_ImportCsvError");
                            }
                           
                            // Reloads even after a failed import, so the matrix shows whatever
                            // state the table was left in.
                            matrix.LoadFromDataSource();
                        }
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_ImportCsvException", new object[] { e.Message });
                }
            }
        }


        /// <summary>
        /// Replaces both choose-from-list lookups of the matrix: the file path one with a file
        /// dialog, the item ID one with the DataSelector form.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent eventCfl = itemEvent.CFL_Event;

            if (eventCfl.ChooseFromListUID == "CFL_HelpFile")
            {
                var cFLform = itemEvent.CurrentForm;

                try
                {
                    // Freezing stops redraws while the dialog is open and the matrix reloads; the
                    // finally block unfreezes on every path.
                    cFLform.Freeze(true);
                    var path = FileDialog.ShowFileDialog();

                    if (!string.IsNullOrEmpty(path))
                    {
                        // Matrix rows are 1-based and data table rows 0-based, so a pick on matrix
                        // row 3 writes to table row 2.
                        var rowNo = itemEvent.Row - 1;
                        var dataTable = cFLform.DataSources.DataTables.Item("helpCfgDt");
                        var matrix = cFLform.Items.Item("hlpFlsMtx").Specific as Matrix;
                        dataTable.SetValue("hlpFPhCol", rowNo, path);
                        matrix.LoadFromDataSource();
                        // Filling the path may complete the last row, in which case a new empty
                        // row is appended.
                        bool result = AddNewRow(FormUID, itemEvent);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_HelpFilePathSelectionError", new object[] { e.Message });
                }
                finally
                {
                    cFLform.Freeze(false);
                    // Cancelling the bubble stops the standard choose-from-list window, since the
                    // file dialog has taken its place.
                    SetBubbleEvent(false);
                }
            }
            else if (eventCfl.ChooseFromListUID == "CFL_ItemUniqueId")
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    DataTable itemsUniqueIdsDt = form.DataSources.DataTables.Item("helpCfgDt");
                    var frmTyp = itemsUniqueIdsDt.GetValue("frmTypCol", itemEvent.Row - 1);

                    // Item IDs are listed per form type, so without one there is nothing to offer;
                    // the event is cancelled and the user is told.
                    if (string.IsNullOrEmpty(frmTyp))
                    {
                        SetBubbleEvent(false);
                        StatusBarTools.DisplayMessage("DORBEFEN_HelpConfigurator_NoFormTypeIsSelectedMessage");
                        return;
                    }

                    // Kept as the 1-based matrix row because the selection arrives later in
                    // OnDataSelectionAfter, which subtracts one itself.
                    rowNo = itemEvent.Row;
                    // The DataSelector form reads these static settings when it loads, so all must
                    // be set before LoadForm; the grid shows a counter column 20 wide and the item
                    // ID column 150 wide.
                    DataSelectorForm.FormUid = FormUID;
                    DataSelectorForm.DataTable = InitializeItemsUniqueId(form, frmTyp);
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_DataSelectorTitle");
                    DataSelectorForm.InfoMessage = Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_DataSelectorInfoMessage");
                    DataSelectorForm.GridCaptions = new string[]
                    {
                     "#",
                     Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_DataSelectorItemUidColumnTitle")
                    };
                    DataSelectorForm.GridWidths = new int[]
                    {
                    20,
                    150
                    };
                    FormDispatcher.Dispatch("DataSelector").LoadForm();
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_DataSelectorError", new object[] { e });
                }
                finally
                {
                    // Runs also after the early return for a missing form type, so the standard
                    // list is cancelled in every outcome.
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Closes the form on cancel; on save, flushes the matrix first so edits not yet in
        /// helpCfgDt are stored too.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "cancelBtn")
            {
                itemEvent.CurrentForm.Close();
            }
            else if (itemEvent.ItemUID == "saveBtn")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    var dataTable = form.DataSources.DataTables.Item("helpCfgDt");
                    var matrix = form.Items.Item("hlpFlsMtx").Specific as Matrix;
                    matrix.FlushToDataSource();
                    HelpConfiguratorTools.SaveData(dataTable);
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_SaveError", new object[] { e });
                }
            }
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Picking a form type may complete the last row and so trigger a new empty one.
            if (itemEvent.ItemUID == "hlpFlsMtx" && itemEvent.ColUID == "frmTypCol")
            {
                _ = AddNewRow(FormUID, itemEvent);
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "hlpFlsMtx")
            {
                // Validating any matrix cell rechecks whether the last row is complete.
                _ = AddNewRow(FormUID, itemEvent);
            }
        }

        /// <summary>
        /// Limits every handler here to forms of type DORBEFEN_HelpConfig.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_HelpConfig";
        }

        /// <summary>
        /// Called when the user confirms a choice in the DataSelector form; writes the chosen item
        /// ID into the row remembered in rowNo.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                Form formData;
                try
                {
                    // Forms.Item throws if the form is no longer open, so a missing form ends
                    // handling silently.
                    formData = Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                }
                catch
                {
                    return;
                }
                if (Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx != "DORBEFEN_HelpConfig")
                    return;
                try
                {
                    var itemsUniqueIdsDt = formData.DataSources.DataTables.Item("helpCfgDt");
                    var itemsUniqueIdsMtx = formData.Items.Item("hlpFlsMtx").Specific as Matrix;
                    // Flushing first keeps other unsaved matrix edits from being lost by the
                    // reload below.
                    itemsUniqueIdsMtx.FlushToDataSource();

                    // Only the entry with the lowest key in the sorted list is used; an empty
                    // selection changes nothing.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        
                        itemsUniqueIdsDt.SetValue("itmUIdCol", rowNo - 1, data[data.Keys[0]]["itmUidCol"]);

                        itemsUniqueIdsMtx.LoadFromDataSource();
                        
                        AddNewRow(FormUid, rowNo);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_DataSelectorSelectionError", new object[] { e });
                }
                finally
                {
                    // The selector's static state is disposed on every path, even after an error.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        /// <summary>
        /// Appends an empty row only when the event is on the last matrix row and that row has form
        /// type, item ID and help path all filled; the new rowNoCol is one more than the last.
        /// Example: with 4 rows and an event on row 4 whose rowNoCol is 4, a fifth row gets
        /// rowNoCol 5. Returns false for a missing form UID or event or another form type,
        /// otherwise true even if no row was added; failures are rethrown wrapped.
        /// </summary>
        private bool AddNewRow(string formUid, PItemEvent itemEvent)
        {
            if (string.IsNullOrEmpty(formUid) || itemEvent == null)
            {
                return false;
            }

            try
            {
                Form form = Connection.ConnectionHolder.Application.Forms.Item(formUid);

                if (form.TypeEx != "DORBEFEN_HelpConfig")
                {
                    return false;
                }

                DataTable dataTable = form.DataSources.DataTables.Item("helpCfgDt");
                Matrix matrix = form.Items.Item("hlpFlsMtx").Specific as Matrix;
                // Flushing first lets the checks see a value just typed that may not yet be in the
                // table.
                matrix.FlushToDataSource();
                if (itemEvent.Row == dataTable.Rows.Count)
                {
                    int rowNo = dataTable.GetValue("rowNoCol", itemEvent.Row - 1);
                    string frmType = dataTable.GetValue("frmTypCol", itemEvent.Row - 1);
                    string itmUid = dataTable.GetValue("itmUIdCol", itemEvent.Row - 1);
                    string helpFilePath = dataTable.GetValue("hlpFPhCol", itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(frmType) && !string.IsNullOrEmpty(itmUid) && !string.IsNullOrEmpty(helpFilePath))
                    {
                        dataTable.Rows.Add();
                        dataTable.SetValue("rowNoCol", dataTable.Rows.Count - 1, rowNo + 1);
                        matrix.LoadFromDataSource();
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                throw new Exception("Validation of adding a new row failed.", e);
            }
        }

        /// <summary>
        /// Same logic as the overload above but takes the 1-based row directly, for
        /// OnDataSelectionAfter where no item event is at hand; a row of zero or less returns
        /// false.
        /// </summary>
        private bool AddNewRow(string formUid, int rowNo)
        {
            if (string.IsNullOrEmpty(formUid) || rowNo <= 0)
            {
                return false;
            }

            try
            {
                Form form = Connection.ConnectionHolder.Application.Forms.Item(formUid);

                if (form.TypeEx != "DORBEFEN_HelpConfig")
                {
                    return false;
                }

                DataTable dataTable = form.DataSources.DataTables.Item("helpCfgDt");
                Matrix matrix = form.Items.Item("hlpFlsMtx").Specific as Matrix;
                matrix.FlushToDataSource();
                if (rowNo == dataTable.Rows.Count)
                {
                    int currentRowNo = dataTable.GetValue("rowNoCol", rowNo - 1);
                    string frmType = dataTable.GetValue("frmTypCol", rowNo - 1);
                    string itmUid = dataTable.GetValue("itmUIdCol", rowNo - 1);
                    string helpFilePath = dataTable.GetValue("hlpFPhCol", rowNo - 1);
                    if (!string.IsNullOrEmpty(frmType) && !string.IsNullOrEmpty(itmUid) && !string.IsNullOrEmpty(helpFilePath))
                    {
                        dataTable.Rows.Add();
                        dataTable.SetValue("rowNoCol", dataTable.Rows.Count - 1, currentRowNo + 1);
                        matrix.LoadFromDataSource();
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                throw new Exception("Validation of adding a new row failed.", e);
            }
        }

        /// <summary>
        /// Clears itmUidsDt and refills it with the item IDs for formType, numbering rows from 1:
        /// two IDs give table rows 0 and 1 with rowNoCol 1 and 2. Errors are rethrown with the
        /// original as inner exception.
        /// </summary>
        private DataTable InitializeItemsUniqueId(Form form, string formType)
        {
            try
            {
                DataTable itmUidsDt = form.DataSources.DataTables.Item("itmUidsDt");
                itmUidsDt.Rows.Clear();
                List<string> itmUids = HelpConfiguratorTools.GetItemsUniqueIds(formType);
                int i = 0;
                foreach (var itmUid in itmUids)
                {
                    itmUidsDt.Rows.Add();
                    itmUidsDt.SetValue("rowNoCol", i, i + 1);
                    itmUidsDt.SetValue("itmUidCol", i, itmUid);
                    i++;
                }

                return itmUidsDt;
            }
            catch (Exception e)
            {
                throw new Exception("Items Unique ID collection could not be initialized.", e);
            }
        }
    }
}
