/*
 * Handles the events of forms of type DORBEFEN_HelpConfig, whose matrix "hlpFlsMtx" is bound to
 * the data table "helpCfgDt". Each row of that table holds a form type, an item unique id and a
 * help file path. Buttons export the table to CSV, import a CSV after confirmation, save the
 * table, or close the form. Two choose-from-lists are replaced by custom steps. One opens a file
 * dialog and writes the chosen path into the clicked row. The other fills "itmUidsDt" with unique
 * ids for that row's form type and opens the DataSelector form; the row is remembered in rowNo so
 * that OnDataSelectionAfter can write the picked id back into it. After each edit, AddNewRow
 * appends a blank trailing row once the last row is complete. The matrix is flushed to the table
 * before the table is read and reloaded after the table is written, so the grid and the table stay
 * in step.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.HelpConfig
{
    [EnableEvent("DORBEFEN_HelpConfig")]
    partial class HelpConfigEventHandler : ApplicationItemEvent
    {
        // The matrix row (1-based) whose item the data selector is choosing for.
        private int rowNo;

        #region Constructors

        public HelpConfigEventHandler()
        {
        }

        #endregion

        #region PressedBefore

        /// <summary>
        /// Handles the CSV buttons before the press is processed. Failures in either branch are
        /// reported on the status bar rather than thrown.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "expCsvBtn")
                {
                    try 
                    {
                        // An empty result, which is what a cancelled dialog gives, skips the
                        // export.
                        string folderName = FileDialog.ShowFolderBrowser();
                        if (string.IsNullOrEmpty(folderName) == false)
                        {
                            var frm = itemEvent.CurrentForm;
                            var helpCfgMtx = frm.Items.Item("hlpFlsMtx").Specific as Matrix;
                            var helpCfgDt = frm.DataSources.DataTables.Item("helpCfgDt");

                            // The flush copies grid edits that were not yet saved into the table,
                            // so they are part of the export.
                            helpCfgMtx.FlushToDataSource();
                            bool exported = HelpConfiguratorTools.ExportToCsv(folderName, helpCfgDt);
                            if (!exported)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_CsvExportError");
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_FolderSelectionException", ex.Message);
                    }
                }
                else if (itemEvent.ItemUID == "impCsvBtn")
                {
                    try
                    {
                        // MessageBox returns the 1-based index of the pressed button, so 1 means
                        // the first button, labelled OK; any other value leaves the table
                        // untouched.
                        int userDecision = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_ImportCsvQuestion"), 2,
                                                                        Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"),
                                                                        Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"));
                        if (userDecision == 1)
                        {
                            string fileName = FileDialog.ShowFileDialog();
                            if (string.IsNullOrEmpty(fileName) == false)
                            {
                                var frm = itemEvent.CurrentForm;
                                var helpCfgDt = frm.DataSources.DataTables.Item("helpCfgDt");
                                var mtx = frm.Items.Item("hlpFlsMtx").Specific as Matrix;
                                bool imported = HelpConfiguratorTools.ImportCsvFile(fileName, helpCfgDt);

                                if (imported == false)
                                {
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_ImportCsvError");
                                }
                                // The matrix is reloaded even when the import reports failure, so
                                // the grid shows whatever the table holds after the attempt.
                                mtx.LoadFromDataSource();
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_ImportCsvException", ex.Message);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Replaces two choose-from-lists before they open. Both branches call
        /// SetBubbleEvent(false) in finally, so the standard list never appears for them, whether
        /// or not a value was chosen or an error occurred.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var chooseFromListEvent = itemEvent.CFL_Event;

                if (chooseFromListEvent.ChooseFromListUID == "CFL_HelpFile")
                {
                    var frm = itemEvent.CurrentForm;
                    try
                    {
                        // Redraw stays frozen while the table and matrix are updated; the finally
                        // unfreezes the form even when the dialog or an update throws.
                        frm.Freeze(true);
                        string filePath = FileDialog.ShowFileDialog();
                        if (string.IsNullOrEmpty(filePath) == false)
                        {
                            var helpCgfDt = frm.DataSources.DataTables.Item("helpCfgDt");
                            var helpCgfMtx = frm.Items.Item("hlpFlsMtx").Specific as Matrix;

                            // itemEvent.Row is the 1-based matrix row, while data table rows are
                            // 0-based; for example, a click in matrix row 3 writes to table row 2.
                            helpCgfDt.SetValue("hlpFPhCol", itemEvent.Row - 1, filePath);
                            helpCgfMtx.LoadFromDataSource();
                            // Setting the path may complete the last row, in which case AddNewRow
                            // appends a fresh blank row.
                            AddNewRow(FormUID, itemEvent);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_HelpFilePathSelectionError", ex.Message);
                    }
                    finally
                    {
                        frm.Freeze(false);
                        this.SetBubbleEvent(false);
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_ItemUniqueId")
                {
                    var frm = itemEvent.CurrentForm;
                    try
                    {
                        var dataTable = frm.DataSources.DataTables.Item("helpCfgDt");
                        // Save the selected row index for further unique id fetch 

                        #region SAP - DataSelection FramePer Group Removal

                        dynamic formTypDynamic = dataTable.GetValue("frmTypCol", itemEvent.Row - 1);
                        // Without a form type there is no id list to offer, so the list is
                        // cancelled with a message. This return comes before rowNo is assigned, so
                        // rowNo keeps its earlier value.
                        if (string.IsNullOrEmpty(formTypDynamic))
                        {
                            this.SetBubbleEvent(false);
                            StatusBarTools.DisplayMessage("DORBEFEN_HelpConfigurator_NoFormTypeIsSelectedMessage");
                            return;
                        }

                        #endregion
                        // The chosen id only arrives later in OnDataSelectionAfter, which receives
                        // no row, so the target row is kept here.
                        rowNo = itemEvent.Row;
                        // These static settings must be in place before LoadForm. The two captions
                        // and widths (20 and 150) match the rowNoCol and itmUidCol columns that
                        // InitializeItemsUniqueId fills.
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.DataTable = InitializeItemsUniqueId(frm, dataTable.GetValue("frmTypCol", itemEvent.Row - 1));
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_DataSelectorTitle");
                        DataSelectorForm.InfoMessage = Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_DataSelectorInfoMessage");
                        DataSelectorForm.GridCaptions = new string[] { "#", Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_DataSelectorItemUidColumnTitle") };
                        DataSelectorForm.GridWidths = new int[] { 20, 150 };
                        FormDispatcher.Dispatch("DataSelector").LoadForm();
                    }
                    catch (System.Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_DataSelectorError", ex);
                    }
                    finally
                    {
                        this.SetBubbleEvent(false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        #endregion
        #region PressedAfter

        /// <summary>
        /// After a press, cancelBtn closes the form and saveBtn flushes pending grid edits into the
        /// table before passing the table to SaveData. Save errors go to the status bar.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "cancelBtn")
                {
                    itemEvent.CurrentForm.Close();
                }
                else if (itemEvent.ItemUID == "saveBtn")
                {
                    try
                    {
                        var frm = itemEvent.CurrentForm;
                        var dataTable = frm.DataSources.DataTables.Item("helpCfgDt");
                        var mtx = frm.Items.Item("hlpFlsMtx").Specific as Matrix;

                        mtx.FlushToDataSource();
                        HelpConfiguratorTools.SaveData(dataTable);
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_SaveError", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion
        #region ComboSelectAfter

        /// <summary>
        /// Picking a form type in the matrix may complete the last row, so AddNewRow checks whether
        /// a trailing row is needed.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "hlpFlsMtx" && itemEvent.ColUID == "frmTypCol")
                {
                    AddNewRow(FormUID, itemEvent);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        #endregion
        #region PressedValidateAfter

        /// <summary>
        /// Runs after validation of any matrix cell, because typing a value can also complete the
        /// last row.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "hlpFlsMtx")
                {
                    AddNewRow(FormUID, itemEvent);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        #endregion
        #region HandleEvents

        /// <summary>
        /// Routes to this handler only those events whose form type is DORBEFEN_HelpConfig.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_HelpConfig";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Called when the DataSelector closes with a choice. Only the first entry of the sorted
        /// list is used (data.Keys[0] is its smallest key), and its "itmUidCol" value is written to
        /// the itmUIdCol cell of the remembered row. The selector form and holder are disposed in
        /// finally whether or not the write succeeds, but not when the early return below is taken.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, dynamic>> data)
        {
            try
            {
                if (string.IsNullOrEmpty(DataSelectorHolder.FormUid) == false)
                {
                    Form frm;
                    try
                    {
                        // Forms.Item throws when no open form has this uid, for example after it
                        // was closed, and handling then ends quietly.
                        frm = ConnectionHolder.Application.Forms.Item(FormUid);
                    }
                    catch
                    {
                        return;
                    }

                    if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_HelpConfig")
                    {
                        try
                        {
                            var helpCfgDt = frm.DataSources.DataTables.Item("helpCfgDt");
                            var helpCfgMtx = frm.Items.Item("hlpFlsMtx").Specific as Matrix;

                            helpCfgMtx.FlushToDataSource();
                            // An empty selection, or a first entry with no columns, writes nothing
                            // and adds no row.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                            {
                                // rowNo is 1-based; for example, rowNo 2 writes table row 1.
                                helpCfgDt.SetValue("itmUIdCol", rowNo - 1, data[data.Keys[0]]["itmUidCol"]);
                                helpCfgMtx.LoadFromDataSource();
                                AddNewRow(FormUid, rowNo);
                            }
                        }
                        catch (Exception ex)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_HelpConfig_DataSelectorSelectionError", ex);
                        }
                        finally
                        {
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Appends a blank row only when the event's row is the last one, since a 1-based Row
        /// equals the row count there, and that row has a form type, unique id and file path. The
        /// new row's rowNoCol is one more than the last; for example, 4 gives 5. Returns false for
        /// a missing uid, a null event or a different form type, and true otherwise, even if
        /// nothing was added. Errors are rethrown wrapped.
        /// </summary>
        private bool AddNewRow(string formUid, PItemEvent itemEvent)
        {
            if (string.IsNullOrEmpty(formUid) || itemEvent == null)
            {
                return false;
            }

            try
            {
                var form = ConnectionHolder.Application.Forms.Item(formUid);

                if (form.TypeEx != "DORBEFEN_HelpConfig")
                {
                    return false;
                }

                var helpCfgDt = form.DataSources.DataTables.Item("helpCfgDt");
                var helpCfgMtx = form.Items.Item("hlpFlsMtx").Specific as Matrix;

                // The flush makes the last row's values reflect what was just typed or picked
                // before they are checked.
                helpCfgMtx.FlushToDataSource();
                if (itemEvent.Row == helpCfgDt.Rows.Count)
                {
                    int lastRowNo = helpCfgDt.GetValue("rowNoCol", itemEvent.Row - 1);
                    string formTyp = helpCfgDt.GetValue("frmTypCol", itemEvent.Row - 1);
                    string uid = helpCfgDt.GetValue("itmUIdCol", itemEvent.Row - 1);
                    string hlpFPath = helpCfgDt.GetValue("hlpFPhCol", itemEvent.Row - 1);

                    if (string.IsNullOrEmpty(formTyp) == false && string.IsNullOrEmpty(uid) == false && string.IsNullOrEmpty(hlpFPath) == false)
                    {
                        helpCfgDt.Rows.Add(1);
                        helpCfgDt.SetValue("rowNoCol", helpCfgDt.Rows.Count - 1, lastRowNo + 1);
                        helpCfgMtx.LoadFromDataSource();
                    }
                }

                return true;
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Validation of adding a new row failed.", ex);
            }
        }

        /// <summary>
        /// Same check as the event overload, but driven by a stored row number, which the
        /// data-selection path needs because it has no item event. A rowNo of 0 or less returns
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
                var form = ConnectionHolder.Application.Forms.Item(formUid);

                if (form.TypeEx != "DORBEFEN_HelpConfig")
                {
                    return false;
                }

                var helpCfgDt = form.DataSources.DataTables.Item("helpCfgDt");
                var helpCfgMtx = form.Items.Item("hlpFlsMtx").Specific as Matrix;

                helpCfgMtx.FlushToDataSource();
                if (rowNo == helpCfgDt.Rows.Count)
                {
                    int lastRowNo = helpCfgDt.GetValue("rowNoCol", rowNo - 1);
                    string formTyp = helpCfgDt.GetValue("frmTypCol", rowNo - 1);
                    string uid = helpCfgDt.GetValue("itmUIdCol", rowNo - 1);
                    string hlpFPath = helpCfgDt.GetValue("hlpFPhCol", rowNo - 1);


                    if (string.IsNullOrEmpty(formTyp) == false && string.IsNullOrEmpty(uid) == false && string.IsNullOrEmpty(hlpFPath) == false)
                    {
                        helpCfgDt.Rows.Add(1);
                        helpCfgDt.SetValue("rowNoCol", helpCfgDt.Rows.Count - 1, lastRowNo + 1);
                        helpCfgMtx.LoadFromDataSource();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new System.Exception("Validation of adding a new row failed.", ex);
            }
        }

        /// <summary>
        /// Refills the form's "itmUidsDt" table with one row per unique id returned for the form
        /// type, numbering rows from 1; for example, ids A and B give rows (1, A) and (2, B). The
        /// same table object is returned and given to the DataSelector. An empty id list leaves the
        /// table empty.
        /// </summary>
        private DataTable InitializeItemsUniqueId(Form form, string formType)
        {
            try
            {
                var dataTable = form.DataSources.DataTables.Item("itmUidsDt");

                // The rows are cleared first so that ids loaded for an earlier form type do not
                // remain in the list.
                dataTable.Rows.Clear();
                var uniqueIds = HelpConfiguratorTools.GetItemsUniqueIds(formType);
                int idx = 0;

                foreach (var uniqueId in uniqueIds)
                {
                    dataTable.Rows.Add(1);
                    dataTable.SetValue("rowNoCol", idx, idx + 1);
                    dataTable.SetValue("itmUidCol", idx, uniqueId);
                    idx++;
                }

                return dataTable;
            }
            catch (Exception ex)
            {
                throw new System.Exception("Items Unique ID collection could not be initialized.", ex);
            }
        }

    }
}
