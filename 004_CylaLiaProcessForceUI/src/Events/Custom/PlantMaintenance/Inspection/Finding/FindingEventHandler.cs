/*
 * Handles item events for the inspection-finding form, a master-detail screen where the header
 * matrix "DataMtx" lists findings and "ClassMtx" shows the class/category rows of the selected
 * header, backed by the "Classes" data table. Clicking a header row's RowNo cell has
 * FindingManager transfer pending class edits and reload the child rows for that header. Pressing
 * item "1" in update mode deletes removed rows, saves the rest and reloads everything from the
 * database. Choose-from-list handlers narrow category choices and write picked codes back, and
 * validate handlers keep a blank trailing row in each matrix. On errors the SAP event is cancelled
 * with SetBubbleEvent(false).
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Finding
{
    [EnableEvent("DORBEFEN_InsFind")]
    internal class FindingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before item "1" is pressed, and only in update mode, so OK and add presses pass
        /// through untouched. Deletes run before saves, and a successful save is followed by a full
        /// reload from the database.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                // Freezing stops redraws while the matrices are rebuilt; the finally block below
                // unfreezes on every path, including the early returns.
                form.Freeze(true);

                var dataMatrix = form.Items.Item("DataMtx").Specific as Matrix;
                var firstRowCell = dataMatrix.Columns.Item("RowNo").Cells.Item(1);

                try
                {
                    // Clicks row 1's RowNo cell, the cell whose click OnClickAfter handles by
                    // transferring class-matrix edits into the form data. Any exception from the
                    // click is swallowed so the save still proceeds.
                    firstRowCell.Click(BoCellClickType.ct_Regular, 0);
                }
                catch
                {
                }

                try
                {
                    var errorMessage = "";
                    // ClearDeletedData runs only after DeleteData returns no message, so rows
                    // whose delete failed stay marked for the next attempt.
                    var deletedFormData = FindingManager.GetDeletedFormData(form);
                    if (deletedFormData.Count > 0)
                    {
                        errorMessage = FindingManager.DeleteData(deletedFormData);
                        if (!String.IsNullOrEmpty(errorMessage))
                        {
                            // Cancelling the press keeps the form in update mode with the user's
                            // data on screen so the error can be corrected and saved again.
                            ConnectionHolder.Application.StatusBar.SetText(errorMessage, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                            return;
                        }

                        FindingManager.ClearDeletedData(form);
                    }

                    // If there is no form data, nothing is saved or reloaded. After a save, the
                    // header and all child rows are reloaded from the database, then an empty
                    // header row is appended for new input.
                    var formData = FindingManager.GetFormData(form);
                    if (formData.Count > 0)
                    {
                        errorMessage = FindingManager.SaveData(formData);
                        if (!String.IsNullOrEmpty(errorMessage))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(errorMessage, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                            return;
                        }

                        var databaseData = FindingManager.GetDatabaseData();
                        FindingManager.LoadHeaderData(form, databaseData);
                        FindingManager.LoadAllChildData(form, databaseData);
                        FindingManager.AddEmptyHeaderRow(form);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the manager calls is shown as a status-bar error and also
                    // cancels the press.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Blocks the class and category lists for a header marked general. For the category list
        /// it also sets conditions so that only matching categories are offered.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;

            if (cflEvent.ChooseFromListUID == "CFL_ClassCodes" || cflEvent.ChooseFromListUID == "CFL_CategoryCodes")
            {
                if (FindingManager.IsSelectedHeaderEntryGeneral(form))
                {
                    SetBubbleEvent(false);
                    StatusBarTools.DisplayMessage("DORBEFEN_InspectionFindings_YouCannotDefineClassAndCategoriesForGeneralInspectionFindings");
                    
                    return;
                }
            }

            if (cflEvent.ChooseFromListUID == "CFL_CategoryCodes")
            {
                var classesData = form.DataSources.DataTables.Item("Classes");
                // itemEvent.Row is 1-based while data-table rows are 0-based, so matrix row 3
                // reads table index 2. Rows outside the table leave the list's conditions as they
                // were.
                var row = itemEvent.Row - 1;

                if (0 <= row && row < classesData.Rows.Count)
                {
                    var matrix = form.Items.Item("ClassMtx").Specific as Matrix;

                    // Flushing first makes a class code that was typed but not yet committed
                    // visible in the "Classes" table.
                    matrix.FlushToDataSource();

                    string classCode = classesData.GetValue("ClassCode", row).ToString();

                    if (!String.IsNullOrEmpty(classCode))
                    {
                        // With a class code, only that class's categories are offered; if it has
                        // none, the list is not opened and the message names the class.
                        var categories = GetCategoriesForSpecifiedClass(classCode);

                        if (categories.Count == 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_InspectionFinding_ThereAreNoCategoriesAvailableForSpecifiedClass", classCode);
                            SetBubbleEvent(false);
                            return;
                        }

                        SetCategoryConditions(form, categories);
                    }
                    else
                    {
                        // Without a class code, every category returned by
                        // InspectionFindingQueries.GetCategories is offered.
                        var categories = GetCategories();

                        if (categories.Count == 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_InspectionFinding_ThereAreNoCategoriesAvailable");
                            SetBubbleEvent(false);
                            return;
                        }

                        SetCategoryConditions(form, categories);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an OR chain of Code equality tests and replaces the list's conditions, so a
        /// filter from an earlier row does not linger. For categories A, B and C the brackets give
        /// ((Code=A) OR (Code=B) OR (Code=C)): the first condition opens two, the last closes two,
        /// and the others open and close one each. A single category A yields ((Code=A)). Both
        /// callers return before reaching here when the list is empty.
        /// </summary>
        private void SetCategoryConditions(Form form, List<string> categories)
        {
            var chooseFromLists = form.ChooseFromLists;
            var chooseFromList = chooseFromLists.Item("CFL_CategoryCodes");

            // The Conditions collection is created from its COM class id.
            var conditions = (Conditions)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));

            for (var i = 0; i < categories.Count; i++)
            {
                var condition = conditions.Add();

                if (i == 0)
                    condition.BracketOpenNum = 2;
                else
                    condition.BracketOpenNum = 1;

                condition.Alias = "Code";
                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = categories[i];

                if (i == categories.Count - 1)
                {
                    condition.BracketCloseNum = 2;
                    condition.Relationship = BoConditionRelationship.cr_NONE;
                }
                else
                {
                    condition.BracketCloseNum = 1;
                    condition.Relationship = BoConditionRelationship.cr_OR;
                }
            }

            chooseFromList.SetConditions(conditions);
        }

        /// <summary>
        /// After a choice, writes the picked code into the row the list was opened from. It then
        /// marks the form as changed and adds a blank class row if one is needed.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;

            if (cflEvent.ChooseFromListUID == "CFL_ClassCodes")
            {
                var selectedData = cflEvent.SelectedObjects;
                if (selectedData == null)
                    return;

                if (selectedData.Rows.Count == 0)
                    return;

                // Only the first selected object is used, even if several were chosen.
                var selectedClassCode = selectedData.GetValue("Code", 0).ToString();
                if (String.IsNullOrEmpty(selectedClassCode))
                    return;

                var classesData = form.DataSources.DataTables.Item("Classes");
                var matrix = form.Items.Item("ClassMtx").Specific as Matrix;

                // Flush before writing and reload after, so other unsaved cell edits survive
                // LoadFromDataSourceEx redrawing the matrix from the table.
                matrix.FlushToDataSource();
                classesData.SetValue("ClassCode", itemEvent.Row - 1, selectedClassCode);
                matrix.LoadFromDataSourceEx(false);

                // The code is changed programmatically, so the form is switched to update mode so
                // that pressing "1" takes the save path in OnItemPressedBefore.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;

                // Filling the last blank row may leave no blank row, so a new one is added under
                // the currently selected header's guid.
                if (FindingManager.IsClassEmptyRowNeeded(form))
                {
                    var headerGuid = FindingManager.GetSelectedHeaderGuid(form);
                    FindingManager.AddEmptyClassRow(form, headerGuid);
                }
            }

            if (cflEvent.ChooseFromListUID == "CFL_CategoryCodes")
            {
                var selectedData = cflEvent.SelectedObjects;
                if (selectedData == null)
                    return;

                if (selectedData.Rows.Count == 0)
                    return;

                var selectedCategoryCode = selectedData.GetValue("Code", 0).ToString();
                if (String.IsNullOrEmpty(selectedCategoryCode))
                    return;

                var classesData = form.DataSources.DataTables.Item("Classes");
                var matrix = form.Items.Item("ClassMtx").Specific as Matrix;

                matrix.FlushToDataSource();
                classesData.SetValue("CtgCode", itemEvent.Row - 1, selectedCategoryCode);
                // When a category is picked on a row with no class, the class is filled from the
                // category's U_ClassCode so the row stays consistent.
                if (string.IsNullOrEmpty(classesData.GetValue("ClassCode", itemEvent.Row - 1).ToString()))
                {
                    classesData.SetValue("ClassCode", itemEvent.Row - 1, selectedData.GetValue("U_ClassCode", 0).ToString());
                }
                matrix.LoadFromDataSourceEx(false);

                if (form.Mode == BoFormMode.fm_OK_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;

                if (FindingManager.IsClassEmptyRowNeeded(form))
                {
                    var headerGuid = FindingManager.GetSelectedHeaderGuid(form);
                    FindingManager.AddEmptyClassRow(form, headerGuid);
                }
            }
        }

        /// <summary>
        /// On a link arrow in ClassMtx, opens the class or the category form when the clicked cell
        /// holds a code, and does nothing for an empty cell.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "ClassMtx" && itemEvent.ColUID == "ClassCode")
            {
                var classesData = form.DataSources.DataTables.Item("Classes");
                var matrix = form.Items.Item("ClassMtx").Specific as Matrix;

                matrix.FlushToDataSource();

                var classCode = classesData.GetValue("ClassCode", itemEvent.Row - 1);
                if (!string.IsNullOrEmpty(classCode))
                {
                    FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm(null);
                }

                return;
            }

            if (itemEvent.ItemUID == "ClassMtx" && itemEvent.ColUID == "CtgCode")
            {
                var classesData = form.DataSources.DataTables.Item("Classes");
                var matrix = form.Items.Item("ClassMtx").Specific as Matrix;

                matrix.FlushToDataSource();

                var categoryCode = classesData.GetValue("CtgCode", itemEvent.Row - 1);
                if (!string.IsNullOrEmpty(categoryCode))
                {
                    FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm(null);
                }
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var settings = form.Settings;

            if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "RowNo")
            {
                try
                {
                    // Pointing ActiveItem and Settings.MatrixUID at the header matrix makes form
                    // settings apply to it.
                    form.ActiveItem = "DataMtx";
                    settings.MatrixUID = "DataMtx";
                    form.Freeze(true);

                    // The order matters: the class selection is reset and current class edits are
                    // transferred before ClassMtx is refilled for the newly clicked header;
                    // otherwise those edits would be overwritten.
                    FindingManager.ResetClassCellSelection(form);
                    FindingManager.TransferData(form);

                    var headerGuid = FindingManager.GetHeaderGuid(form, itemEvent.Row - 1);
                    FindingManager.IsHeaderEntryGeneral(form, itemEvent.Row - 1);

                    // An empty guid skips loading child rows, but a blank class row is still added
                    // with that guid.
                    if (!String.IsNullOrEmpty(headerGuid))
                    {
                        var formData = FindingManager.GetFormData(form);
                        FindingManager.LoadChildData(form, formData, headerGuid);
                    }

                    FindingManager.AddEmptyClassRow(form, headerGuid);
                }
                finally
                {
                    form.Freeze(false);
                }

                return;
            }

            // When the clicked row is now general, the user confirms. Yes removes that header's
            // class rows and reloads, leaving only a blank class row; No restores the previous
            // state through RestoreGeneral.
            if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "General")
            {
                var isHeaderEntryGeneral = FindingManager.IsHeaderEntryGeneral(form, itemEvent.Row - 1);
                if (isHeaderEntryGeneral)
                {
                    // Default button 2 is "No". MessageBox returns the 1-based index of the
                    // pressed button, so 1 means "Yes".
                    var result = ConnectionHolder.Application.MessageBox(
                        Translation.GetTranslatedMessage("DORBEFEN_InspectionFindings_DoYouWantToChangeIntoGeneralQuestion"),
                        2,
                        Translation.GetTranslatedMessage("Yes"),
                        Translation.GetTranslatedMessage("No"),
                        "");

                    if (result == 1)
                    {
                        form.Freeze(true);

                        try
                        {
                            var headerGuid = FindingManager.GetHeaderGuid(form, itemEvent.Row - 1);
                            FindingManager.ResetClassCellSelection(form);
                            FindingManager.DeleteClassData(form, headerGuid);
                            var formData = FindingManager.GetFormData(form);
                            FindingManager.LoadChildData(form, formData, headerGuid);
                            FindingManager.AddEmptyClassRow(form, headerGuid);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    else
                    {
                        FindingManager.RestoreGeneral(form, itemEvent.Row - 1);
                    }
                }

                return;
            }

            if (itemEvent.ItemUID == "ClassMtx")
            {
                // Clicking in the class matrix points form settings at it instead of the header
                // matrix.
                settings.MatrixUID = "ClassMtx";
            }
        }

        /// <summary>
        /// After an edit is validated in a key header column (Code, Desc, General) or in a class
        /// column (ClassCode, CtgCode), appends a blank row when FindingManager reports one is
        /// needed, so a free row for new input always remains.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "DataMtx")
            {
                if (itemEvent.ColUID == "Code" || itemEvent.ColUID == "Desc" || itemEvent.ColUID == "General")
                {
                    form.Freeze(true);

                    try
                    {
                        if (FindingManager.IsHeaderEmptyRowNeeded(form))
                        {
                            FindingManager.AddEmptyHeaderRow(form);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }

            if (itemEvent.ItemUID == "ClassMtx")
            {
                if (itemEvent.ColUID == "ClassCode" || itemEvent.ColUID == "CtgCode")
                {
                    form.Freeze(true);

                    try
                    {
                        if (FindingManager.IsClassEmptyRowNeeded(form))
                        {
                            var headerGuid = FindingManager.GetSelectedHeaderGuid(form);
                            FindingManager.AddEmptyClassRow(form, headerGuid);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
        }

        /// <summary>
        /// Limits this handler to events from the "DORBEFEN_InsFind" form type.
        /// </summary>
        public override Boolean HandleEvent(ref PItemEvent itemEvent)
            => itemEvent.FormTypeEx == "DORBEFEN_InsFind";

        private List<string> GetCategoriesForSpecifiedClass(string classCode)
        {
            var result = new List<string>(1);

            if (String.IsNullOrEmpty(classCode))
                return result;

            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OCTG";
            queryManager.SetSimpleResultFields(new[] {"Code"});
            queryManager.SetSimpleWhereFields(new[] {"U_ClassCode", "U_OutOfService"});
            using (var recordset = queryManager.ExecuteSimpleParameters("", classCode, "N"))
            {
                var count = recordset.RecordCount;

                if (count == 0)
                    return result;

                for (var rowIndex = 0; rowIndex < count; rowIndex++)
                {
                    var categoryCode = recordset.Fields.Item("Code").Value;
                    // Duplicate codes are dropped while the order of first appearance is kept;
                    // Contains is a linear scan, which is fine for short lists.
                    if (!result.Contains(categoryCode))
                    {
                        result.Add(categoryCode);
                    }

                    // The loop is bounded by RecordCount, so MoveNext must run on every pass to
                    // read each row once.
                    recordset.MoveNext();
                }

                return result;
            }
        }

        /// <summary>
        /// Same collection and de-duplication as above, but over the fixed query
        /// InspectionFindingQueries.GetCategories with no class filter.
        /// </summary>
        private List<string> GetCategories()
        {
            var result = new List<string>(1);

            var queryManager = new QueryManager();
            queryManager.CommandText = InspectionFindingQueries.GetCategories;

            using (var recordset = queryManager.Execute(""))
            {
                var count = recordset.RecordCount;

                if (count == 0)
                    return result;

                for (var rowIndex = 0; rowIndex < count; rowIndex++)
                {
                    var categoryCode = recordset.Fields.Item("Code").Value;
                    if (!result.Contains(categoryCode))
                    {
                        result.Add(categoryCode);
                    }

                    recordset.MoveNext();
                }

                return result;
            }
        }
    }
}
