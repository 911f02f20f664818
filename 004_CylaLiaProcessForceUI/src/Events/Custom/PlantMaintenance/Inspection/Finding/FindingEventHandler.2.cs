/*
 * Handles item events for the inspection findings form (form type "DORBEFEN_InsFind"). It has a
 * header matrix "DataMtx" of findings and a child matrix "ClassMtx" of class and category codes
 * for the selected finding, backed by the "Classes" data table. Pressing item "1" in update mode
 * deletes removed entries and saves the rest through FindingManager, then rebuilds the form from
 * the database. The choose-from-list handlers limit categories to the current row's class and
 * write the picked codes into "Classes". Link, click and validate handlers open related forms,
 * load child rows for the clicked finding and keep a trailing empty row. Each handler releases the
 * form objects it fetches in finally blocks.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Finding
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent at the end of the class, so a
    /// rename must change both.
    /// </summary>
    [EnableEvent("DORBEFEN_InsFind")]
    class FindingEventHandler : ApplicationItemEvent
    {

        public FindingEventHandler() : base() { }

        /// <summary>
        /// Does the save by hand before the press of item "1" goes on. It runs only in update mode.
        /// When a delete or save reports an error or throws, SetBubbleEvent(false) cancels the
        /// press, so the user's edits stay on the form. When every step succeeds, the press
        /// continues normally.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    //freeze form
                    form.Freeze(true);

                    //remove empty row, if exists, to prevent logical issue, when user adds new row and enters it below without entering data at least in one cell in this row
                    Items items = form.Items;
                    // Each COM object in the chain is kept in its own variable so the finally
                    // block below can release it. A chained call would leave the intermediate
                    // objects unreleased.
                    Item dataMtxItem = items.Item("DataMtx");
                    Matrix dataMtx = (Matrix)dataMtxItem.Specific;
                    Columns columns = dataMtx.Columns;
                    Column rowNoColumn = columns.Item("RowNo");
                    Cells cells = rowNoColumn.Cells;
                    // Clicking the first row number moves focus off any blank row the user has
                    // just added. The lookup and click may throw when the matrix has no rows, so
                    // the error is ignored and the save still runs.
                    Cell cell = null;
                    try
                    {
                        cell = cells.Item(1);
                        cell.Click(BoCellClickType.ct_Regular, 0);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // cell stays null when cells.Item(1) throws, so it is released only if it
                        // was actually obtained. The objects above it in the chain are always
                        // released.
                        if (cell != null)
                        {
                            Memory.ReleaseComObject(cell);
                        }
                        Memory.ReleaseComObject(cells);
                        Memory.ReleaseComObject(rowNoColumn);
                        Memory.ReleaseComObject(columns);
                        Memory.ReleaseComObject(dataMtx);
                        Memory.ReleaseComObject(dataMtxItem);
                        Memory.ReleaseComObject(items);
                    }

                    //try to save the data
                    try
                    {
                        // An empty string means success. A non-empty message from DeleteData or
                        // SaveData is treated as failure: it is shown on the status bar and the
                        // press is cancelled.
                        string saveErrorMessage = string.Empty;

                        // Deletions run before saves. ClearDeletedData is reached only after
                        // DeleteData returns no message, so after a failed delete the deleted list
                        // is not cleared before the user tries again.
                        List<FindingEntry> deletedDataEntries = FindingManager.GetDeletedFormData(form);
                        if (deletedDataEntries.Count > 0)
                        {
                            saveErrorMessage = FindingManager.DeleteData(deletedDataEntries);

                            if (!string.IsNullOrEmpty(saveErrorMessage))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(saveErrorMessage, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }

                            FindingManager.ClearDeletedData(form);
                        }

                        // The reload below happens only when there are entries to save. When
                        // GetFormData returns an empty list, the form is left as it is.
                        List<FindingEntry> dataEntries = FindingManager.GetFormData(form);
                        if (dataEntries.Count > 0)
                        {
                            saveErrorMessage = FindingManager.SaveData(dataEntries);

                            if (!string.IsNullOrEmpty(saveErrorMessage))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(saveErrorMessage, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }

                            // After a successful save, the form is rebuilt from the database in
                            // this order: header rows, child data for every header, then a
                            // trailing empty header row for the next new entry.
                            List<FindingEntry> freshData = FindingManager.GetDatabaseData();
                            FindingManager.LoadHeaderData(form, freshData);
                            FindingManager.LoadAllChildData(form, freshData);
                            FindingManager.AddEmptyHeaderRow(form);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception thrown by the manager calls is shown on the status bar and
                        // cancels the press. The inner finally still unfreezes the form.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        //unfreeze form
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                // The outer finally releases the form on every path, including presses of other
                // items and presses in modes other than update.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs before the class or category list opens. Both lists are blocked for a finding
        /// marked general. For the category list, the list's conditions are rebuilt from the class
        /// code on the clicked ClassMtx row, so the user sees only matching categories.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm; ChooseFromListEvent cfl = itemEvent.CFL_Event;

            try
            {
                if (cfl.ChooseFromListUID == "CFL_ClassCodes" || cfl.ChooseFromListUID == "CFL_CategoryCodes")
                {
                    if (FindingManager.IsSelectedHeaderEntryGeneral(form))
                    {
                        SetBubbleEvent(false);
                        StatusBarTools.DisplayMessage("DORBEFEN_InspectionFindings_YouCannotDefineClassAndCategoriesForGeneralInspectionFindings");
                        return;
                    }
                }

                if (cfl.ChooseFromListUID == "CFL_CategoryCodes")
                {
                    Items items = form.Items;
                    Item classMtxItem = items.Item("ClassMtx"); Matrix classMtx = (Matrix)classMtxItem.Specific;

                    DataSource dataSources = form.DataSources;
                    DataTables dataTables = dataSources.DataTables;
                    DataTable classDT = dataTables.Item("Classes"); DataRows classDTRows = classDT.Rows;

                    try
                    {
                        // itemEvent.Row is the 1-based matrix row and the data table is 0-based,
                        // so row 3 maps to index 2. When the index is out of the table's range, no
                        // filter is set and the list opens with its previous conditions.
                        int currentClassRowIndex = itemEvent.Row - 1;

                        if (currentClassRowIndex >= 0 && currentClassRowIndex < classDTRows.Count)
                        {
                            // Copies the matrix cells into "Classes" first, so a class code the
                            // user just typed on this row is the one read below.
                            classMtx.FlushToDataSource();

                            string selectedClassCode = classDT.GetValue("ClassCode", currentClassRowIndex).ToString();

                            //if class is selected then retain categories only available for this class
                            if (!string.IsNullOrEmpty(selectedClassCode))
                            {
                                // With a class on the row, only codes from
                                // GetCategoriesForSpecifiedClass are offered. That method returns
                                // categories whose U_ClassCode matches and whose U_OutOfService is
                                // "N".
                                List<string> availableCategories = GetCategoriesForSpecifiedClass(selectedClassCode);

                                // An empty list would give SetCategoryConditions nothing to build.
                                // Opening is cancelled instead, with a message naming the class.
                                if (availableCategories.Count == 0)
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_InspectionFinding_ThereAreNoCategoriesAvailableForSpecifiedClass", selectedClassCode);
                                    SetBubbleEvent(false);
                                    return;
                                }

                                SetCategoryConditions(form, availableCategories);
                            }
                            else //if class is not selected than retain categories only which are not assigned to any class
                            {
                                // The categories here come from the
                                // InspectionFindingQueries.GetCategories query. An empty result
                                // cancels opening the list, the same as in the class branch.
                                List<string> availableCategories = GetCategories();

                                if (availableCategories.Count == 0)
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_InspectionFinding_ThereAreNoCategoriesAvailable");
                                    SetBubbleEvent(false);
                                    return;
                                }

                                SetCategoryConditions(form, availableCategories);
                            }
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(classDTRows);
                        Memory.ReleaseComObject(classDT);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(classMtx);
                        Memory.ReleaseComObject(classMtxItem);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(cfl);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Builds an OR chain of Code equals value conditions on the category list. Example for A,
        /// B, C: bracket opens are 2,1,1, closes are 1,1,2, and the relationships are OR, OR, NONE.
        /// This gives ((Code=A) OR (Code=B) OR (Code=C)). A single code takes both first and last
        /// settings: ((Code=A)). Both callers return early on an empty list, so the brackets always
        /// balance.
        /// </summary>
        private void SetCategoryConditions(Form form, List<string> categories)
        {
            ChooseFromListCollection cflCollection = form.ChooseFromLists;
            ChooseFromList categoryCfl = cflCollection.Item("CFL_CategoryCodes");

            try
            {
                Conditions conditions = new Conditions();

                for (int count = categories.Count, i = 0; i < count; i++)
                {
                    var condition = conditions.Add();

                    if (i == 0)
                    {
                        condition.BracketOpenNum = 2;
                    }
                    else
                    {
                        condition.BracketOpenNum = 1;
                    }

                    condition.Alias = "Code";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = categories[i];

                    if (i == count - 1)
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

                // Conditions are rebuilt on every opening from the current row's class, so a
                // filter built for one row is replaced when the list opens from another row.
                categoryCfl.SetConditions(conditions);
            }
            finally
            {
                Memory.ReleaseComObject(categoryCfl);
                Memory.ReleaseComObject(cflCollection);
            }
        }

        /// <summary>
        /// Runs after a class or category is picked and writes the code into row itemEvent.Row - 1
        /// of "Classes". It also switches an unchanged form to update mode and may append an empty
        /// class row.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm; ChooseFromListEvent cfl = itemEvent.CFL_Event;

            try
            {
                if (cfl.ChooseFromListUID == "CFL_ClassCodes")
                {
                    //retrieve selected object
                    DataTable CFL_DT = cfl.SelectedObjects;

                    try
                    {
                        // Returns without touching the form when no selection table comes back. An
                        // empty table or an empty code also returns early further down.
                        if (CFL_DT == null)
                        {
                            return;
                        }

                        DataRows CFL_DTRows = CFL_DT.Rows;

                        try
                        {
                            if (CFL_DTRows.Count == 0)
                            {
                                return;
                            }

                            // Only the first selected row is used, even when several rows were
                            // chosen.
                            object classCode = CFL_DT.GetValue("Code", 0);

                            if (classCode == null || string.IsNullOrEmpty(classCode.ToString()))
                            {
                                return;
                            }

                            DataSource dataSources = form.DataSources;
                            DataTables dataTables = dataSources.DataTables;
                            DataTable classDT = dataTables.Item("Classes");
                            Items items = form.Items;
                            Item classMtxItem = items.Item("ClassMtx"); Matrix classMtx = (Matrix)classMtxItem.Specific;

                            try
                            {
                                // The flush before SetValue keeps the user's other unsaved cells.
                                // LoadFromDataSourceEx then redraws the whole matrix from
                                // "Classes", which would otherwise overwrite them with stale table
                                // values.
                                classMtx.FlushToDataSource();
                                classDT.SetValue("ClassCode", itemEvent.Row - 1, classCode.ToString());
                                classMtx.LoadFromDataSourceEx();
                            }
                            finally
                            {
                                Memory.ReleaseComObject(classMtx);
                                Memory.ReleaseComObject(classMtxItem);
                                Memory.ReleaseComObject(items);
                                Memory.ReleaseComObject(classDT);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }

                            // Writing to the data table does not change the mode by itself. Moving
                            // from OK to update mode lets the next press of item "1" reach the
                            // save path in OnItemPressedBefore, which runs only in update mode.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                            // The selected header's guid is passed so that the new empty class row
                            // belongs to the finding whose children are shown.
                            if (FindingManager.IsClassEmptyRowNeeded(form))
                            {
                                string headerGuid = FindingManager.GetSelectedHeaderGuid(form);
                                FindingManager.AddEmptyClassRow(form, headerGuid);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(CFL_DTRows);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(CFL_DT);
                    }
                }

                // Works like the class branch and also fills a missing class from the picked
                // category.
                if (cfl.ChooseFromListUID == "CFL_CategoryCodes")
                {
                    //retrieve selected object
                    DataTable CFL_DT = cfl.SelectedObjects;

                    try
                    {
                        if (CFL_DT == null)
                        {
                            return;
                        }

                        DataRows CFL_DTRows = CFL_DT.Rows;

                        try
                        {
                            if (CFL_DTRows.Count == 0)
                            {
                                return;
                            }

                            object categoryCode = CFL_DT.GetValue("Code", 0);

                            if (categoryCode == null || string.IsNullOrEmpty(categoryCode.ToString()))
                            {
                                return;
                            }

                            DataSource dataSources = form.DataSources;
                            DataTables dataTables = dataSources.DataTables;
                            DataTable classDT = dataTables.Item("Classes");
                            Items items = form.Items;
                            Item classMtxItem = items.Item("ClassMtx"); Matrix classMtx = (Matrix)classMtxItem.Specific;

                            try
                            {
                                classMtx.FlushToDataSource();
                                classDT.SetValue("CtgCode", itemEvent.Row - 1, categoryCode.ToString());

                                // A class code already on the row is kept. Only an empty one is
                                // filled from the picked category's U_ClassCode. For example,
                                // picking a category whose U_ClassCode is C1 on a row with no
                                // class sets ClassCode to C1.
                                if (string.IsNullOrEmpty(classDT.GetValue("ClassCode", itemEvent.Row - 1).ToString()))
                                {
                                    classDT.SetValue("ClassCode", itemEvent.Row - 1, CFL_DT.GetValue("U_ClassCode", 0).ToString());
                                }

                                classMtx.LoadFromDataSourceEx();
                            }
                            finally
                            {
                                Memory.ReleaseComObject(classMtx);
                                Memory.ReleaseComObject(classMtxItem);
                                Memory.ReleaseComObject(items);
                                Memory.ReleaseComObject(classDT);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSources);
                            }

                            if (form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                            if (FindingManager.IsClassEmptyRowNeeded(form))
                            {
                                string headerGuid = FindingManager.GetSelectedHeaderGuid(form);
                                FindingManager.AddEmptyClassRow(form, headerGuid);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(CFL_DTRows);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(CFL_DT);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(cfl);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Clicking the link arrow in a ClassCode or CtgCode cell opens the Class or Category form.
        /// This happens only when the cell's value, read after a flush, is not empty. The event is
        /// never cancelled here.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "ClassMtx" && itemEvent.ColUID == "ClassCode")
                {
                    DataSource dataSources = form.DataSources;
                    DataTables dataTables = dataSources.DataTables;
                    DataTable classDT = dataTables.Item("Classes");
                    Items items = form.Items;
                    Item classMtxItem = items.Item("ClassMtx"); Matrix classMtx = (Matrix)classMtxItem.Specific;

                    try
                    {
                        classMtx.FlushToDataSource();
                        // Row - 1 converts the 1-based matrix row to the 0-based data table index,
                        // as in the choose-from-list handlers.
                        object classCode = classDT.GetValue("ClassCode", itemEvent.Row - 1);
                        if (classCode != null && string.IsNullOrEmpty(classCode.ToString()) == false)
                        {
                            FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(classMtx);
                        Memory.ReleaseComObject(classMtxItem);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(classDT);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                // A separate if rather than else-if is harmless, because the two column checks
                // cannot both match.
                if (itemEvent.ItemUID == "ClassMtx" && itemEvent.ColUID == "CtgCode")
                {
                    DataSource dataSources = form.DataSources;
                    DataTables dataTables = dataSources.DataTables;
                    DataTable classDT = dataTables.Item("Classes");
                    Items items = form.Items;
                    Item classMtxItem = items.Item("ClassMtx"); Matrix classMtx = (Matrix)classMtxItem.Specific;

                    try
                    {
                        classMtx.FlushToDataSource();
                        object categoryCode = classDT.GetValue("CtgCode", itemEvent.Row - 1);
                        if (categoryCode != null && string.IsNullOrEmpty(categoryCode.ToString()) == false)
                        {
                            FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(classMtx);
                        Memory.ReleaseComObject(classMtxItem);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(classDT);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// A click on a DataMtx row number makes that finding current and reloads ClassMtx with its
        /// children. A click in the General column asks for confirmation when the finding is
        /// general. A click anywhere in ClassMtx only moves the settings target.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm; FormSettings settings = form.Settings;

            try
            {
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "RowNo")
                {
                    //set active item & matrix
                    try
                    {
                        form.ActiveItem = "DataMtx";
                        // Form settings follow whichever matrix was clicked last: DataMtx here,
                        // and ClassMtx in the else branch below.
                        settings.MatrixUID = "DataMtx";
                        form.Freeze(true);

                        // The order matters. Selection is reset and the grids' data is moved to
                        // the data sources before GetFormData reads them, so the previous
                        // finding's edits are included when ClassMtx is reloaded for the new row.
                        FindingManager.ResetClassCellSelection(form);

                        //transfer copied data from grid to data sources
                        FindingManager.TransferData(form);

                        //get uid of header entry selected
                        string guid = FindingManager.GetHeaderGuid(form, itemEvent.Row - 1);
                        FindingManager.IsHeaderEntryGeneral(form, itemEvent.Row - 1);

                        // An empty guid skips loading children. AddEmptyClassRow below is still
                        // called, with the empty guid.
                        if (!string.IsNullOrEmpty(guid))
                        {
                            List<FindingEntry> dataEntries = FindingManager.GetFormData(form);
                            FindingManager.LoadChildData(form, dataEntries, guid);
                        }

                        //if class code or category code is empty but other columns are not add additional empty row, to prevent error in case when user will enter new row in the middle
                        FindingManager.AddEmptyClassRow(form, guid);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "General")
                {
                    // Only a finding that reports as general triggers the prompt. MessageBox is
                    // called with default button 2, so No is the default, and a return of 1 means
                    // Yes was chosen.
                    if (FindingManager.IsHeaderEntryGeneral(form, itemEvent.Row - 1))
                    {
                        if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_InspectionFindings_DoYouWantToChangeIntoGeneralQuestion"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1)
                        {
                            try
                            {
                                // On Yes, the class rows of this finding are deleted and ClassMtx
                                // is reloaded with a trailing empty row. The return skips
                                // RestoreGeneral.
                                form.Freeze(true);
                                string guid = FindingManager.GetHeaderGuid(form, itemEvent.Row - 1);
                                FindingManager.ResetClassCellSelection(form);
                                //remove data from database
                                FindingManager.DeleteClassData(form, guid);
                                //reload class matrix
                                List<FindingEntry> dataEntries = FindingManager.GetFormData(form);
                                FindingManager.LoadChildData(form, dataEntries, guid);
                                FindingManager.AddEmptyClassRow(form, guid);
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            return;
                        }

                        // Any answer other than Yes calls RestoreGeneral on the clicked row.
                        FindingManager.RestoreGeneral(form, itemEvent.Row - 1);
                        return;
                    }
                }
                else if (itemEvent.ItemUID == "ClassMtx")
                {
                    settings.MatrixUID = "ClassMtx";
                }
            }
            finally
            {
                Memory.ReleaseComObject(settings);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a key cell validates, a trailing empty row is appended when the manager reports
        /// one is needed. For DataMtx the key columns are Code, Desc and General; for ClassMtx they
        /// are ClassCode and CtgCode. Each branch freezes the form around the check and returns
        /// once handled.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                //verify if data entry row should be added
                if (itemEvent.ItemUID == "DataMtx")
                {
                    if (itemEvent.ColUID == "Code" || itemEvent.ColUID == "Desc" || itemEvent.ColUID == "General")
                    {
                        try
                        {
                            form.Freeze(true);

                            if (FindingManager.IsHeaderEmptyRowNeeded(form))
                            {
                                FindingManager.AddEmptyHeaderRow(form);
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        return;
                    }
                }

                if (itemEvent.ItemUID == "ClassMtx")
                {
                    if (itemEvent.ColUID == "ClassCode" || itemEvent.ColUID == "CtgCode")
                    {
                        try
                        {
                            form.Freeze(true);

                            if (FindingManager.IsClassEmptyRowNeeded(form))
                            {
                                // The new class row gets the selected header's guid, the same as
                                // after a list selection.
                                string headerGuid = FindingManager.GetSelectedHeaderGuid(form);
                                FindingManager.AddEmptyClassRow(form, headerGuid);
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        return;
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The form type comparison is exact and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_InsFind"); //FALSE - means that event is filtered out        
        }

        private List<string> GetCategoriesForSpecifiedClass(string classCode)
        {
            List<string> availableCategories = new List<string>(1);

            if (string.IsNullOrEmpty(classCode))
            {
                return availableCategories;
            }

            QueryManager QM = new QueryManager();
            QM.SimpleTableName = "@DORBEFEN_OCTG";
            QM.SetSimpleResultFields(new string[] { "Code" });
            QM.SetSimpleWhereFields(new string[] { "U_ClassCode", "U_OutOfService" });

            // The recordset is disposed when the using block ends, including the early return on
            // zero records.
            using (var rs = QM.ExecuteSimpleParameters("", classCode, "N"))
            {
                int recordCount = rs.RecordCount;

                if (recordCount == 0)
                {
                    return availableCategories;
                }

                for (int i = 0; i < recordCount; i++)
                {
                    // Reads Code from the current record and then calls MoveNext. The loop runs
                    // exactly RecordCount times, so it never reads past the last record.
                    object recordCategoryCode = rs.Fields.Item("Code").Value;

                    if (availableCategories.Contains(recordCategoryCode.ToString()) == false)
                    {
                        availableCategories.Add(recordCategoryCode.ToString());
                    }

                    rs.MoveNext();
                }

                return availableCategories;
            }
        }

        /// <summary>
        /// Runs the InspectionFindingQueries.GetCategories command text with no parameters and
        /// collects the distinct Code values in the order they are returned. The result is empty
        /// when the query returns no records.
        /// </summary>
        private List<string> GetCategories()
        {
            List<string> availableCategories = new List<string>(1);

            QueryManager QM = new QueryManager();
            QM.CommandText = InspectionFindingQueries.GetCategories;

            using (var rs = QM.Execute(""))
            {
                int recordCount = rs.RecordCount;

                if (recordCount == 0)
                {
                    return availableCategories;
                }

                for (int i = 0; i < recordCount; i++)
                {
                    object recordCategoryCode = rs.Fields.Item("Code").Value;

                    if (availableCategories.Contains(recordCategoryCode.ToString()) == false)
                    {
                        availableCategories.Add(recordCategoryCode.ToString());
                    }

                    rs.MoveNext();
                }

                return availableCategories;
            }
        }
    }
}
