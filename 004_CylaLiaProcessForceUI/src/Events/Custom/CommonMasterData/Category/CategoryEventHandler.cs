/*
 * Handles item events for the DORBEFEN_Category form, whose matrix "DataMtx" is bound to the
 * "Data" data table. Changing a row's Entity clears its ClassCode, and the CFL_ClassCodes
 * choose-from-list is filtered by that row's entity before it opens; afterwards it writes the
 * picked code back and moves the form from OK to update mode. Pressing item "1" in update mode
 * checks every coded entry for a class code, deletes removed entries, saves the rest through
 * CategoryManager and reloads from the database, cancelling the press on any failure. Every
 * handler releases the COM objects it obtains in finally blocks.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.Category
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Attributes;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System.Collections.Generic;
    using ProcessForce.UI.Forms.Custom.CommonMasterData.Category;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Tools;

    [EnableEvent("DORBEFEN_Category")]
    class CategoryEventHandler : ApplicationItemEvent
    {
        public CategoryEventHandler()
        { }

        /// <summary>
        /// Runs after an Entity combo selection and blanks that row's ClassCode, because the class
        /// codes offered by OnChooseFromListBefore are filtered by entity, so a code picked under
        /// the old entity may not belong to the new one.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // ItemChanged keeps a reselection of the same entity from wiping a valid class
                // code.
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "Entity" && itemEvent.ItemChanged)
                {
                    SAPbouiCOM.Items items = form.Items;
                    SAPbouiCOM.Item item = items.Item("DataMtx");
                    SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;
                    SAPbouiCOM.DataSource ds = form.DataSources;
                    SAPbouiCOM.DataTables dts = ds.DataTables;
                    SAPbouiCOM.DataTable dt = dts.Item("Data");
                    SAPbouiCOM.DataRows rows = dt.Rows;
                    try
                    {
                        // Freezing hides the redraw between the flush and the reload below.
                        form.Freeze(true);
                        // Matrix rows are 1-based and data table rows 0-based, so matrix row 3
                        // maps to table index 2; the bounds check skips the write when the result
                        // falls outside the table, such as -1 for row 0.
                        int rowNo = itemEvent.Row - 1;
                            // Flushing first copies the new Entity and any other unsaved cell
                            // edits into the table; without it the reload below would overwrite
                            // them with older table values.
                            mtx.FlushToDataSource();
                            if (rowNo >= 0 && rowNo < rows.Count)
                            {
                                dt.SetValue("ClassCode", rowNo, "");
                            }
                            // Reloading pushes the cleared ClassCode back into the visible matrix.
                            mtx.LoadFromDataSourceEx();
                    }
                    finally
                    {
                        // Unfreezing in finally keeps the form from staying frozen if a step above
                        // throws.
                        form.Freeze(false);
                        Memory.ReleaseComObject(rows);
                        Memory.ReleaseComObject(dt);
                        Memory.ReleaseComObject(dts);
                        Memory.ReleaseComObject(ds);
                        Memory.ReleaseComObject(mtx);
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
        /// Runs before item "1" is processed, and only in update mode, so calling
        /// SetBubbleEvent(false) stops the standard action whenever validation, deletion or saving
        /// fails.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Freeze(true);
                    try
                    {
                        // Entries with an empty Code are not checked; the first coded entry
                        // lacking a ClassCode shows a message with its code and stops the save
                        // before anything is deleted or written.
                        foreach (CategoryEntry entry in CategoryManager.GetFormData(form))
                        {
                            if (!string.IsNullOrEmpty(entry.Code) && string.IsNullOrEmpty(entry.ClassCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_Category_CategoryDoesNotHaveClassCode", new object[] { entry.Code });
                                base.SetBubbleEvent(false);
                                return;
                            }
                        }

                        string result = "";
                        // Deletions are applied before saves. An empty string from DeleteData
                        // means success; any other value is the error text shown. ClearDeletedData
                        // runs only on success, so after a failed delete the list is still there
                        // to retry.
                        List<CategoryEntry> list = CategoryManager.GetDeletedFormData(form);
                        if (list.Count > 0)
                        {
                            result = CategoryManager.DeleteData(list);
                            if (!string.IsNullOrEmpty(result))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(result, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                base.SetBubbleEvent(false);
                                return;
                            }
                            CategoryManager.ClearDeletedData(form);
                        }

                        // Form data is read again after the deletions rather than reusing the
                        // earlier enumeration.
                        List<CategoryEntry> list2 = CategoryManager.GetFormData(form);
                        if (list2.Count > 0)
                        {
                            // SaveData follows the same convention as DeleteData: an empty result
                            // is success, otherwise the message is shown and the save is
                            // cancelled.
                            result = CategoryManager.SaveData(list2);
                            if (!string.IsNullOrEmpty(result))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(result, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                base.SetBubbleEvent(false);
                                return;
                            }
                            // After a successful save the matrix is rebuilt from the database and
                            // an empty row is appended; when the form holds no entries this reload
                            // is skipped.
                            List<CategoryEntry> tmpList = CategoryManager.GetDatabaseData();
                            CategoryManager.LoadData(form, tmpList);
                            CategoryManager.AddEmptyRow(form);
                        }
                    }
                    catch (System.Exception error)
                    {
                        // Any exception is shown in the status bar and also cancels the button
                        // press.
                        ConnectionHolder.Application.StatusBar.SetText(error.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        base.SetBubbleEvent(false);
                        return;
                    }
                    finally
                    {
                        // Also runs on the early returns above, so the form is unfrozen on every
                        // path.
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
        /// Before CFL_ClassCodes opens, limits it to class codes that are in service and belong to
        /// the entity of the row being edited.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            try
            {
                if (cflEvent.ChooseFromListUID == "CFL_ClassCodes")
                {
                    SAPbouiCOM.ChooseFromListCollection cfls = form.ChooseFromLists;
                    SAPbouiCOM.ChooseFromList itemCFL = cfls.Item("CFL_ClassCodes");
                    SAPbouiCOM.Conditions conditions = null;
                    SAPbouiCOM.Condition cond = null;
                    try
                    {
                        // A new Conditions collection is created for every opening and handed to
                        // SetConditions, so the filter is built from this row alone rather than
                        // added to a previous row's conditions.
                        conditions = (SAPbouiCOM.Conditions)System.Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new System.Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));

                        //Set Conditions
                        cond = conditions.Add();
                        // The bracket counts give ((U_OutOfService <> 'Y') AND (U_Entity =
                        // entity)): the first condition opens two brackets and closes one, the
                        // second opens one and closes two.
                        cond.BracketOpenNum = 2;
                        cond.Alias = "U_OutOfService";
                        cond.Operation = BoConditionOperation.co_NOT_EQUAL;
                        cond.CondVal = "Y";
                        cond.BracketCloseNum = 1;
                        cond.Relationship = BoConditionRelationship.cr_AND;
                        // The first condition is released here because the variable is reused; the
                        // second is released in the finally block.
                        Memory.ReleaseComObject(cond);

                        cond = conditions.Add();
                        cond.BracketOpenNum = 1;
                        cond.Alias = "U_Entity";
                        cond.Operation = BoConditionOperation.co_EQUAL;
                        // GetEntity returns an empty string for an out-of-range row, and the
                        // filter then matches class codes whose entity equals that empty value.
                        cond.CondVal = this.GetEntity(form, itemEvent.Row - 1);
                        cond.BracketCloseNum = 2;
                        cond.Relationship = BoConditionRelationship.cr_NONE;

                        //Set conditions for CFL
                        itemCFL.SetConditions(conditions);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(cond);
                        Memory.ReleaseComObject(conditions);
                        Memory.ReleaseComObject(itemCFL);
                        Memory.ReleaseComObject(cfls);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
         }  
    
        /// <summary>
        /// After a choice in CFL_ClassCodes, writes the Code of the first selected row into the
        /// ClassCode cell of the event row; other selected rows are ignored.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            try
            {
                if (cflEvent.ChooseFromListUID == "CFL_ClassCodes")
                {
                    SAPbouiCOM.DataTable dt = cflEvent.SelectedObjects;
                    try
                    {
                        // A null SelectedObjects table, zero rows or an empty Code each leave the
                        // matrix unchanged.
                        if (dt != null)
                        {
                            SAPbouiCOM.DataRows rows = dt.Rows;
                            try
                            {
                                if (rows.Count > 0)
                                {
                                    var code = dt.GetValue("Code", 0).ToString();

                                    if (!string.IsNullOrEmpty(code))
                                    {
                                        SAPbouiCOM.DataSource ds = form.DataSources;
                                        SAPbouiCOM.DataTables dts = ds.DataTables;
                                        SAPbouiCOM.DataTable matrixDT = dts.Item("Data");
                                        SAPbouiCOM.Items items = form.Items;
                                        SAPbouiCOM.Item item = items.Item("DataMtx");
                                        SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;
                                        try
                                        {
                                            // Flushing before SetValue keeps the other unsaved
                                            // edits in the matrix from being lost when it is
                                            // reloaded.
                                            mtx.FlushToDataSource();
                                            matrixDT.SetValue("ClassCode", itemEvent.Row - 1, code);
                                            mtx.LoadFromDataSourceEx();
                                            // Switching from OK to update mode is what lets the
                                            // next press of item "1" reach the save path in
                                            // OnItemPressedBefore, which acts only in update mode.
                                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(mtx);
                                            Memory.ReleaseComObject(item);
                                            Memory.ReleaseComObject(items);
                                            Memory.ReleaseComObject(matrixDT);
                                            Memory.ReleaseComObject(dts);
                                            Memory.ReleaseComObject(ds);
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(rows);
                            }
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dt);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Pressing the link arrow in the ClassCode column of DataMtx dispatches the DORBEFEN_Class
        /// form and loads it with a null argument.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "ClassCode")
                {
                    var classForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Class");
                    classForm.LoadForm(null);
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx is "DORBEFEN_Category" are claimed; events from any other
        /// form type return false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool ret = itemEvent.FormTypeEx == "DORBEFEN_Category";
            return ret;
        }

        /// <summary>
        /// Reads the Entity of a 0-based data table row, for example rowNo 0 for matrix row 1. The
        /// matrix is flushed first so an entity changed on screen but not yet flushed is the one
        /// returned; a row outside the table returns an empty string.
        /// </summary>
        private string GetEntity(SAPbouiCOM.Form form, int rowNo)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("DataMtx");
            SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.DataSource ds = form.DataSources;
            SAPbouiCOM.DataTables dts = ds.DataTables;
            SAPbouiCOM.DataTable dt = dts.Item("Data");
            SAPbouiCOM.DataRows rows = dt.Rows;
            try
            {
                mtx.FlushToDataSource();

                if (rowNo >= 0 && rowNo < rows.Count)
                {
                    return (dt.GetValue("Entity", rowNo)).ToString();
                }
                else
                {
                    return "";
                }
            }
            finally
            {
                // Every COM wrapper fetched above is released here, on both the normal return and
                // the empty-string return.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
