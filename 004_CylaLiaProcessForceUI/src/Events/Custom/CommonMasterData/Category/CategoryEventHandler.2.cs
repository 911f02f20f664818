/*
 * Handles item events of the "DORBEFEN_Category" form, whose matrix "DataMtx" is bound to the
 * form's "Data" data table. Changing a row's Entity clears that row's ClassCode. The
 * "CFL_ClassCodes" list is filtered by the row's entity and hides out-of-service codes, and the
 * code picked from it is written back into the row. Pressing item "1" in update mode validates the
 * rows, deletes removed rows, saves the rest and reloads them from the database. Each handler
 * flushes the matrix into the table before reading or writing and reloads the matrix afterwards,
 * and every COM object it obtains is released in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Category;

namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.Category
{
    /// <summary>
    /// The form type given here is the same one HandleEvent checks, so both select the same form.
    /// </summary>
    [EnableEvent("DORBEFEN_Category")]
    class CategoryEventHandler : ApplicationItemEvent
    {
        public CategoryEventHandler()
        {
        }

        /// <summary>
        /// The class-code list is filtered by entity, so a new Entity on a row blanks its
        /// ClassCode; otherwise the row could keep a code that belongs to another entity.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // ItemChanged is checked so that picking the value the cell already holds does not
                // wipe the class code.
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "Entity" && itemEvent.ItemChanged == true)
                {
                    SAPbouiCOM.Items items = form.Items;
                    SAPbouiCOM.Item item = items.Item("DataMtx");
                    SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
                    SAPbouiCOM.DataTable dataTable = dataTables.Item("Data");
                    SAPbouiCOM.DataRows dataRows = dataTable.Rows;
                    try
                    {
                        form.Freeze(true);
                        // Matrix rows are 1-based and data table rows are 0-based, so matrix row 3
                        // maps to table index 2.
                        int rowNo = itemEvent.Row - 1;
                        // Flushing first writes pending grid edits, including the new Entity, into
                        // the table. Without it, LoadFromDataSourceEx would overwrite them with
                        // the table's older values.
                        matrix.FlushToDataSource();
                        // An index outside the table, such as -1 for row 0, clears nothing, but
                        // the matrix is still reloaded.
                        if (rowNo >= 0 && rowNo < dataRows.Count)
                        {
                            dataTable.SetValue("ClassCode", rowNo, "");
                        }
                        matrix.LoadFromDataSourceEx(false);
                        
                    }
                    finally
                    {
                        // Freeze is lifted first, then the COM objects are released in reverse
                        // order of acquisition.
                        form.Freeze(false);
                        Memory.ReleaseComObject(dataRows);
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
            finally
            {
               
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Runs before item "1" acts, and only in update mode. Calling SetBubbleEvent(false)
        /// cancels that default action, and each failure path does this.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "1" && form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    form.Freeze(true);
                    try
                    {
                        // A single row that has a Code but no ClassCode stops the whole save
                        // before anything is deleted. Rows with an empty Code, such as the blank
                        // row added after a reload, pass this check.
                        foreach (CategoryEntry ce in CategoryManager.GetFormData(form))
                        {
                            if (!string.IsNullOrEmpty(ce.Code) && string.IsNullOrEmpty(ce.ClassCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_Category_CategoryDoesNotHaveClassCode", new object[] { ce.Code });
                                SetBubbleEvent(false);
                                return;
                            }
                        }
                        // Deletions run before saves. From DeleteData and SaveData, a non-empty
                        // returned string is treated as an error message and shown.
                        string statusText = "";
                        List<CategoryEntry> deletedFormDataEntries = CategoryManager.GetDeletedFormData(form);
                        if (deletedFormDataEntries.Count > 0)
                        {
                            statusText = CategoryManager.DeleteData(deletedFormDataEntries);
                            if (string.IsNullOrEmpty(statusText) == false)
                            {
                                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(statusText, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            else
                            {
                                // The deleted-row list is cleared only after a successful delete,
                                // so after a failure those rows stay pending for the next attempt.
                                CategoryManager.ClearDeletedData(form);
                            }
                        }
                        // The form data is read again here, after the deletion step, rather than
                        // reusing the list from the validation loop.
                        List<CategoryEntry> formDataEntries = CategoryManager.GetFormData(form);
                        if (formDataEntries.Count > 0)
                        {

                            statusText = CategoryManager.SaveData(formDataEntries);
                            if (string.IsNullOrEmpty(statusText) == false)
                            {
                                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(statusText, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                SetBubbleEvent(false);
                                return;
                            }
                            else
                            {
                                // After a successful save, the grid is rebuilt from the database
                                // and one blank row is appended for new input. The bubble event is
                                // left on, so the default action of item "1" still runs.
                                List<CategoryEntry> databaseData = CategoryManager.GetDatabaseData();
                                CategoryManager.LoadData(form, databaseData);
                                CategoryManager.AddEmptyRow(form);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown by the managers or the UI calls is shown on the
                        // status bar and cancels the default action.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        // This finally also runs on the early returns above, so the form never
                        // stays frozen.
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
               
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// The conditions are rebuilt each time the list opens, so the filter follows the entity of
        /// the row being edited.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cFLEvent = itemEvent.CFL_Event;
            
           
            try
            {
                
                if (cFLEvent.ChooseFromListUID == "CFL_ClassCodes")
                {

                    SAPbouiCOM.ChooseFromListCollection chooseFromListCollection = form.ChooseFromLists;
                    SAPbouiCOM.ChooseFromList chooseFromList = chooseFromListCollection.Item("CFL_ClassCodes");

                    
                    try
                    {
                        
                        // The brackets (two opened and one closed, then one opened and two closed)
                        // group the conditions as ((U_OutOfService <> 'Y') AND (U_Entity =
                        // entity)).
                        SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();
                        SAPbouiCOM.Condition condition1 = conditions.Add();
                        condition1.BracketOpenNum = 2;
                        condition1.Alias = "U_OutOfService";
                        condition1.Operation = SAPbouiCOM.BoConditionOperation.co_NOT_EQUAL;
                        condition1.CondVal = "Y";
                        condition1.BracketCloseNum = 1;
                        condition1.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
                        SAPbouiCOM.Condition condition2 = conditions.Add();
                        condition2.BracketOpenNum = 1;
                        condition2.Alias = "U_Entity";
                        condition2.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                        // GetEntity flushes the matrix first, so an entity just chosen in the grid
                        // is used. For an out-of-range row it returns an empty string, and the
                        // filter then compares U_Entity with "".
                        condition2.CondVal = GetEntity(form, itemEvent.Row - 1);
                        condition2.BracketCloseNum = 2;
                        condition2.Relationship = BoConditionRelationship.cr_NONE;
                        chooseFromList.SetConditions(conditions);
                        Memory.ReleaseComObject(condition1, condition2, conditions);
                    }
                    finally
                    {
                        
                        Memory.ReleaseComObject(chooseFromList);
                        Memory.ReleaseComObject(chooseFromListCollection);

                    }
                }
            }
            finally
            { 
                Memory.ReleaseComObject(cFLEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Writes the Code of the selection into the ClassCode cell of the row that opened the
        /// list.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cFLEvent = itemEvent.CFL_Event;
            try
            {
                if (cFLEvent.ChooseFromListUID == "CFL_ClassCodes")
                {
                    SAPbouiCOM.DataTable dTable = cFLEvent.SelectedObjects;
                    try
                    {
                        // Nothing selected means the list was closed without a pick, so the row is
                        // left unchanged.
                        if (dTable == null)
                            return;
                        SAPbouiCOM.DataRows dataRows = dTable.Rows;
                        try
                        {

                            if (dataRows.Count == 0)
                                return;
                            // Only the first selected row is used, and any further selections are
                            // ignored.
                            var clasCode = dTable.GetValue("Code", 0).ToString();
                            if (string.IsNullOrEmpty(clasCode))
                                return;
                            SAPbouiCOM.DataSource dataSource = form.DataSources;
                            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
                            SAPbouiCOM.DataTable dataTable = dataTables.Item("Data");
                            SAPbouiCOM.Items items = form.Items;
                            SAPbouiCOM.Item item = items.Item("DataMtx");
                            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;

                            try
                            {
                                matrix.FlushToDataSource();
                                // The same 1-based to 0-based row conversion as in
                                // OnComboSelectAfter applies here.
                                dataTable.SetValue("ClassCode", itemEvent.Row - 1, clasCode);
                                
                                matrix.LoadFromDataSourceEx(false);

                                // The form is moved from OK to update mode because the save path
                                // in OnItemPressedBefore only runs in update mode; without this,
                                // pressing item "1" would not store the new code.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(matrix);
                                Memory.ReleaseComObject(item);
                                Memory.ReleaseComObject(items);
                                Memory.ReleaseComObject(dataTable);
                                Memory.ReleaseComObject(dataTables);
                                Memory.ReleaseComObject(dataSource);
                            }
                        }
                        finally
                        {
                          
                            Memory.ReleaseComObject(dataRows);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dTable);
                    }

                }
            }
            finally
            {
                Memory.ReleaseComObject(cFLEvent);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// The link arrow of the ClassCode column opens the form dispatched under "DORBEFEN_Class".
        /// LoadForm is called without passing the row's code.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "ClassCode")
                {
                    FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                }

            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Restricts this handler to events from forms of type "DORBEFEN_Category".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Category";
        }

        /// <summary>
        /// Returns the Entity text of the 0-based table row, or an empty string when rowNo is
        /// outside the table. It flushes the matrix into the data table as a side effect.
        /// </summary>
        private string GetEntity(Form form, int rowNo)
        {
            string entity = "";
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("DataMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;

            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;

            SAPbouiCOM.DataTable dataTable = dataTables.Item("Data");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;
            try
            {
                matrix.FlushToDataSource();
                if (rowNo >= 0 && rowNo < dataRows.Count)
                {
                    entity = dataTable.GetValue("Entity", rowNo).ToString();
                }
                return entity;
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
