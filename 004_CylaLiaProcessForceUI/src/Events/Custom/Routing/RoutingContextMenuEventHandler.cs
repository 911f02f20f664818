/*
 * Handles context-menu clicks on the routing form. Before a click on menus "1281" or "1282", it
 * saves the grid rows to their data sources. After a click, it works out which grid or matrix was
 * clicked and whether a row is being added or deleted. It then builds a fresh IRouting from the
 * form, edits the matching child collection at a looked-up position and writes the document back.
 * Finally it refreshes the dependent grids and moves the form to update mode unless the form is in
 * add mode. Other menus open the costed route form or the operation relations form, or duplicate
 * the record, all inside Freeze/unfreeze pairs, with errors reported on the status bar.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.UI.Events.Custom.Routing;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
   [EnableEvent("DORBEFEN_Routing")]
   class RoutingContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Only menus "1281" and "1282" do anything here; every other menu passes through.
        /// BubbleEvent is taken by value, so this override cannot cancel the menu action.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Find and Add mode leave the record shown: its grid rows are kept in its data sources and the
            // grids emptied, so no save of another routing copies them into its lines.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                RoutingEventHandler.SaveAllGridsToDBDataSource(menuEvent.CurrentForm, true);
        }
        /// <summary>
        /// Works through several independent if blocks rather than an else chain. One menu id is
        /// checked against each in turn, and only the blocks whose test matches do any work.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The active form is captured before any other form is loaded, so the finally block
            // unfreezes this same form even if a new form became active or an exception was
            // thrown.
            Form ev = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                ev.Freeze(true);
                // Opening the costed route form does not return early; control still goes on to
                // the grid and menu checks below.
                if (menuEvent.MenuUID == "DORBEFEN_CostedRoute")
                {
                    FormDispatcher.Dispatch("DORBEFEN_CostedRoute").LoadForm();
                }
                // Menus that are not grid add-row or delete entries come back as NotApplicable and
                // skip the whole grid block, including DisposeContextMenu.
                MatrixContextMenuManager.ContextMenuEventType contextMenuEventType = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
                if (contextMenuEventType != MatrixContextMenuManager.ContextMenuEventType.NotApplicable)
                {
                    string matrixUid = MatrixContextMenuManager.GetMatrixUid(menuEvent);
                    // The operations matrix row is used 1-based below (matrixRowNo - 1), while the
                    // grids' data tables are indexed 0-based with the row number as given.
                    int matrixRowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                    if (matrixUid == "rtgOprMtx")
                    {
                        // Each branch builds its own routing document from the current form
                        // contents. It edits the document in memory and writes it back with
                        // LoadToForm, so the form and the document are kept in step only through
                        // that round trip.
                        IRouting ParentObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;
                        ParentObject.LoadFromForm(menuEvent.CurrentForm);
                        if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                        {
                            // The row whose number equals the operation count gets no new row. For
                            // example, with 4 operations, clicking row 2 calls AddRowAtPos(1),
                            // while clicking row 4 does nothing.
                            if (matrixRowNo != ParentObject.Operations.Count)
                            {
                                ParentObject.Operations.AddRowAtPos(matrixRowNo - 1);
                                // The inserted row is made the current line before the document is
                                // written back to the form.
                                ParentObject.Operations.SetCurrentLine(matrixRowNo - 1);
                                ParentObject.LoadToForm(menuEvent.CurrentForm);
                                // A form in add mode keeps that mode; any other mode goes through
                                // the update-mode helper so the change can be saved.
                                if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    RoutingEventHandler.SetUpdateFormModeHelper(menuEvent.CurrentForm);
                                }
                            }
                        }
                        else if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
                        {
                            // Grids are saved to their data sources first, and the routing is then
                            // loaded again, replacing the copy built above, so the deletion works
                            // on the latest grid edits.
                            RoutingEventHandler.SaveAllGridsToDBDataSource(menuEvent.CurrentForm, true);
                            ParentObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;
                            ParentObject.LoadFromForm(menuEvent.CurrentForm);
                            // Deletes only rows 1 to Count-1. With 4 operations, row 3 removes
                            // index 2, while row 0 or row 4 leaves the document unchanged.
                            if ((matrixRowNo - 1) >= 0 && matrixRowNo != ParentObject.Operations.Count)
                            {
                                ParentObject.Operations.DelRowAtPos(matrixRowNo - 1);
                                ParentObject.LoadToForm(menuEvent.CurrentForm);
                                if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    RoutingEventHandler.SetUpdateFormModeHelper(menuEvent.CurrentForm);
                                }
                            }
                        }
                    }
                    else if (matrixUid == "rtgOPrGrd")
                    {
                        // The property grid is 0-based and backed by a data table. It is copied
                        // into @DORBEFEN_RTG2 first so that LoadFromForm sees the latest edits. The
                        // key columns are skipped so the copy cannot change which operation or
                        // property a row belongs to.
                        DataTable oprPrpDT = menuEvent.CurrentForm.DataSources.DataTables.Item("OprPrpDT");
                        DBDataSource oprPrpDBDS = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                        List<string> columnsToSkip = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode"};
                        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDT, oprPrpDBDS, columnsToSkip, "");
                        IRouting ParentObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;
                        ParentObject.LoadFromForm(menuEvent.CurrentForm);
                        if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                        {
                            // The last data-table row never gets an insert. With 5 rows, only rows
                            // 0 to 3 pass this test.
                            if (matrixRowNo < oprPrpDT.Rows.Count - 1)
                            {
                                // get matrix current values
                                int operationCode = oprPrpDT.GetValue("U_RtgOprCode", matrixRowNo);
                                string propertyCode = oprPrpDT.GetValue("U_PrpCode", matrixRowNo);
                                // The helper finds the OperationProperties line that matches the
                                // routing code, operation code and property code of the clicked
                                // row. The code treats -1 as no match and then does nothing.
                                int propertyRowNo = CylaLia.ProcessForce.UI.Events.Helpers.RoutingHelper.GetOperationPropertyRowNo(ParentObject, ParentObject.U_RtgCode, operationCode, propertyCode);


                                if (propertyRowNo != -1)
                                {
                                    // The new line is inserted at the matched line's position and
                                    // made current, so the field writes below go to the new line.
                                    ParentObject.OperationProperties.AddRowAtPos(propertyRowNo);
                                    ParentObject.OperationProperties.SetCurrentLine(propertyRowNo);

                                    // set referential columns
                                    ParentObject.OperationProperties.U_RtgOprCode = operationCode;
                                    // The new line takes the clicked row's operation code and the
                                    // Optional condition type; the property code is left as
                                    // AddRowAtPos sets it.
                                    ParentObject.OperationProperties.U_PrpConType = API.Enumerators.ConditionType.Optional;

                                    ParentObject.LoadToForm(menuEvent.CurrentForm);
                                    // LoadToForm rewrites the form's data, so the property grid is
                                    // rebuilt for the operation still selected in the operations
                                    // matrix.
                                    RestoreOperationPropertiesWindow(menuEvent.CurrentForm);
                                    if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        RoutingEventHandler.SetUpdateFormModeHelper(menuEvent.CurrentForm);
                                    }
                                }
                            }
                        }
                        else if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
                        {
                            // As with the insert, the last data-table row is excluded, and so are
                            // an empty table and a negative row number.
                            if (oprPrpDT.Rows.Count != 0 && matrixRowNo >= 0 && matrixRowNo < oprPrpDT.Rows.Count - 1)
                            {
                                int operationCode = oprPrpDT.GetValue("U_RtgOprCode", matrixRowNo);
                                string propertyCode = oprPrpDT.GetValue("U_PrpCode", matrixRowNo);
                                int operationPropertyRowNo = CylaLia.ProcessForce.UI.Events.Helpers.RoutingHelper.GetOperationPropertyRowNo(ParentObject, ParentObject.U_RtgCode, operationCode, propertyCode);

                                if (operationPropertyRowNo != -1)
                                {
                                    ParentObject.OperationProperties.DelRowAtPos(operationPropertyRowNo);
                                    ParentObject.LoadToForm(menuEvent.CurrentForm);
                                    RestoreOperationPropertiesWindow(menuEvent.CurrentForm);
                                    if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        RoutingEventHandler.SetUpdateFormModeHelper(menuEvent.CurrentForm);
                                    }
                                }
                            }
                        }
                    }
                    else if (matrixUid == "rtgRscGrd")
                    {
                        // The resource grid reads its data table after loading the document, and
                        // uses LoadToFormVithoutComboBoxesClearingDT rather than LoadToForm to
                        // write changes back.
                        IRouting ParentObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;
                        ParentObject.LoadFromForm(menuEvent.CurrentForm);
                        DataTable oprRscDT = menuEvent.CurrentForm.DataSources.DataTables.Item("OprRscDT");
                        if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                        {
                            // This is the same as matrixRowNo <= Count - 1, so here, unlike the
                            // property grid, the last row can get an insert.
                            if (!(matrixRowNo > oprRscDT.Rows.Count - 1))
                            {
                                // get matrix current values
                                int operationCode = (int)(oprRscDT.GetValue("U_RtgOprCode", matrixRowNo));
                                // The values are cast directly, so a column holding another type
                                // throws InvalidCastException, which the generic catch reports on
                                // the status bar.
                                int operationResourceCode = (int)(oprRscDT.GetValue("U_RtgOprRscCode", matrixRowNo));
                                string resourceCode = (string)(oprRscDT.GetValue("U_RscCode", matrixRowNo));



                                // set last row as current
                                ParentObject.OperationResources.SetCurrentLine(ParentObject.OperationResources.Count - 1);
                                // add master data row if needed
                                if (!string.IsNullOrEmpty(ParentObject.OperationResources.U_RscCode))
                                {
                                    // When the last OperationResources line already has a resource
                                    // code, an empty line is appended first. The collection then
                                    // always ends in a blank line before the position lookup.
                                    ParentObject.OperationResources.Add();
                                }


                                // The position is looked up after the possible Add, so it is
                                // computed against the collection as it now stands.
                                int operationResourceRowNo = RoutingHelper.GetOperationResourceRowNo(ParentObject, ParentObject.U_RtgCode, operationCode, operationResourceCode, resourceCode);

                                // add new row
                                ParentObject.OperationResources.AddRowAtPos(operationResourceRowNo);
                                ParentObject.OperationResources.SetCurrentLine(operationResourceRowNo);

                                // set referential columns
                                ParentObject.OperationResources.U_RtgOprCode = operationCode;



                                (ParentObject as API.Documents.Routing.Routing).LoadToFormVithoutComboBoxesClearingDT(menuEvent.CurrentForm);
                                // Refreshes the resource grid for the clicked operation after the
                                // document is written back, with true passed as the third
                                // argument.
                                RoutingEventHandler.ResourceComboBoxChanged(menuEvent.CurrentForm, operationCode, true);
                                if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    RoutingEventHandler.SetUpdateFormModeHelper(menuEvent.CurrentForm);
                                }
                            }
                        }
                        else if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
                        {
                            // Unlike the property grid, delete here accepts every row from 0 to
                            // Count-1, including the last one.
                            if (oprRscDT.Rows.Count != 0 && matrixRowNo >= 0 && matrixRowNo <= oprRscDT.Rows.Count - 1)
                            {
                                int operationCode = (int)oprRscDT.GetValue("U_RtgOprCode", matrixRowNo);
                                int operationResourceCode = (int)oprRscDT.GetValue("U_RtgOprRscCode", matrixRowNo);
                                string resourceCode = (string)oprRscDT.GetValue("U_RscCode", matrixRowNo);

                                // set last row as current
                                ParentObject.OperationResources.SetCurrentLine(ParentObject.OperationResources.Count - 1);
                                // add master data row if needed
                                if (!string.IsNullOrEmpty(ParentObject.OperationResources.U_RscCode))
                                {
                                    ParentObject.OperationResources.Add();
                                }

                                // The lookup runs after the same optional blank-line append as the
                                // insert path; -1 means no matching line and leaves everything
                                // untouched.
                                int operationResourceRowNo = CylaLia.ProcessForce.UI.Events.Helpers.RoutingHelper.GetOperationResourceRowNo(ParentObject, ParentObject.U_RtgCode, operationCode, operationResourceCode, resourceCode);

                                if (operationResourceRowNo != -1)
                                {
                                    ParentObject.OperationResources.DelRowAtPos(operationResourceRowNo);
                                    (ParentObject as API.Documents.Routing.Routing).LoadToFormVithoutComboBoxesClearingDT(menuEvent.CurrentForm);
                                    RoutingEventHandler.ResourceComboBoxChanged(menuEvent.CurrentForm, operationCode, true);
                                    if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        RoutingEventHandler.SetUpdateFormModeHelper(menuEvent.CurrentForm);
                                    }
                                }
                            }


                        }
                    }
                    else if (matrixUid == "rtgRPrGrd")
                    {
                        // The resource-property grid is rebuilt from the resource grid's selection
                        // rather than from the operations matrix.
                        IRouting ParentObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as API.Documents.Routing.IRouting;
                        ParentObject.LoadFromForm(menuEvent.CurrentForm);
                        DataTable oprRPrDT = menuEvent.CurrentForm.DataSources.DataTables.Item("OprRPrDT");

                        if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                        {
                            // Any row up to Count-1 qualifies, including the last; a negative row
                            // number is not tested on this path.
                            if (matrixRowNo <= oprRPrDT.Rows.Count - 1)
                            {
                                // get values from currently selected row
                                int operationCode = oprRPrDT.GetValue("U_RtgOprCode", matrixRowNo);
                                int operationResourceCode = oprRPrDT.GetValue("U_RtgOprRscCode", matrixRowNo);
                                string propertyCode = oprRPrDT.GetValue("U_PrpCode", matrixRowNo);



                                ParentObject.OperationResourceProperties.SetCurrentLine(ParentObject.OperationResourceProperties.Count - 1);
                                // add master data row if needed
                                if (!string.IsNullOrEmpty(ParentObject.OperationResourceProperties.U_PrpCode))
                                {
                                    // Same rule as for resources: a blank
                                    // OperationResourceProperties line is appended when the last
                                    // one already holds a property code.
                                    ParentObject.OperationResourceProperties.Add();
                                }

                                int operationResourcePropertyRowNo = RoutingHelper.GetOperationResourcePropertyRowNo(ParentObject, ParentObject.U_RtgCode, operationCode, operationResourceCode, propertyCode);

                                // add new row
                                ParentObject.OperationResourceProperties.AddRowAtPos(operationResourcePropertyRowNo);
                                ParentObject.OperationResourceProperties.SetCurrentLine(operationResourcePropertyRowNo);


                                // set referential columns
                                ParentObject.OperationResourceProperties.U_RtgOprCode = operationCode;
                                // The new line is tied to both the operation and the operation
                                // resource of the clicked row, with the Optional condition type.
                                ParentObject.OperationResourceProperties.U_RtgOprRscCode = operationResourceCode;
                                ParentObject.OperationResourceProperties.U_PrpConType = API.Enumerators.ConditionType.Optional;

                                (ParentObject as API.Documents.Routing.Routing).LoadToFormVithoutComboboxes(menuEvent.CurrentForm);

                                // The table is emptied and then refilled by ResourcesRowChanged.
                                // That call uses the first selected row of rtgRscGrd in selection
                                // order, so the grid shows the properties of the resource still
                                // selected.
                                oprRPrDT.Rows.Clear();
                                Grid rscGrd = (Grid)menuEvent.CurrentForm.Items.Item("rtgRscGrd").Specific;
                                RoutingEventHandler.ResourcesRowChanged(menuEvent.CurrentForm, rscGrd.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder), true);
                                if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    RoutingEventHandler.SetUpdateFormModeHelper(menuEvent.CurrentForm);
                                }

                            }
                        }
                        else if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
                        {
                            if (oprRPrDT.Rows.Count != 0 && matrixRowNo >= 0 && matrixRowNo <= oprRPrDT.Rows.Count - 1)
                            {
                                // get values from currently selected row
                                int operationCode = oprRPrDT.GetValue("U_RtgOprCode", matrixRowNo);
                                int operationResourceCode = oprRPrDT.GetValue("U_RtgOprRscCode", matrixRowNo);
                                string propertyCode = oprRPrDT.GetValue("U_PrpCode", matrixRowNo);


                                ParentObject.OperationResourceProperties.SetCurrentLine(ParentObject.OperationResourceProperties.Count - 1);
                                // add master data row if needed
                                if (!string.IsNullOrEmpty(ParentObject.OperationResourceProperties.U_PrpCode))
                                {
                                    ParentObject.OperationResourceProperties.Add();
                                }

                                int operationResourcePropertyRowNo = RoutingHelper.GetOperationResourcePropertyRowNo(ParentObject, ParentObject.U_RtgCode, operationCode, operationResourceCode, propertyCode);
                                if (operationResourcePropertyRowNo != -1)
                                {
                                    ParentObject.OperationResourceProperties.DelRowAtPos(operationResourcePropertyRowNo);
                                    (ParentObject as API.Documents.Routing.Routing).LoadToFormVithoutComboboxes(menuEvent.CurrentForm);

                                    // Same refresh as the insert path: the table is cleared and
                                    // then rebuilt from the resource grid's selected row.
                                    oprRPrDT.Rows.Clear();
                                    Grid rscGrd = (Grid)menuEvent.CurrentForm.Items.Item("rtgRscGrd").Specific;
                                    RoutingEventHandler.ResourcesRowChanged(menuEvent.CurrentForm, rscGrd.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder), true);
                                    if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        RoutingEventHandler.SetUpdateFormModeHelper(menuEvent.CurrentForm);
                                    }

                                }
                            }
                        }
                    }
                    // Runs for every applicable grid menu event, even when the grid uid matched
                    // none of the four branches.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                // Menu ids of this kind carry an operation index after the prefix. For example,
                // "_RTGOPERReL3" leaves "3" in x, and Childs["rtgOprMtx"].Childs[3] is used.
                if (menuEvent.MenuUID.StartsWith("_RTGOPERReL"))
                {
                    Form caller = menuEvent.CurrentForm;
                    try
                    {
                        caller.Freeze(true);
                        IRouting Rtg = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;
                        RoutingOperationRelationManager manager = new RoutingOperationRelationManager();
                        Rtg.LoadFromForm(menuEvent.CurrentForm, true);

                        string x = menuEvent.MenuUID.Replace("_RTGOPERReL", "");
                        int index = 1;
                        // int.TryParse always writes its out value, so the starting 1 is
                        // overwritten, and a suffix that does not parse gives index 0.
                        int.TryParse(x, out index);
                        IBaseOperationRelation operation = (Rtg as API.Core.UDOBean).Childs["rtgOprMtx"].Childs[index] as IBaseOperationRelation;
                        // The manager receives the routing, the chosen operation and the routing's
                        // relation holder before the relations form is opened.
                        manager.UDO = Rtg as API.Core.UDOBean;
                        manager.Operation = operation;
                        manager.RelationHolder = Rtg.Relations as IRoutingOperationRelationsHelper;

                        // The form ids are stored after the relations form is loaded, and
                        // Initialize is called last, once the UDO, Operation, RelationHolder,
                        // ParentForm and U_FormUID are all set.
                        Form f = FormDispatcher.Dispatch("DORBEFEN_MOR_OPR_REL").LoadForm();
                        manager.ParentForm = caller.UniqueID;
                        manager.U_FormUID = f.UniqueID;

                        manager.Initialize(f);
                    }
                    finally
                    {
                        // This inner finally unfreezes the calling form; the outer finally
                        // separately unfreezes the form captured at the start.
                        caller.Freeze(false);
                    }

                }
                if (menuEvent.MenuUID == "_duplicate")
                {
                    Form form = menuEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // The routing is read from the form before the mode change and the menu
                        // activation. Its values are held in Rtg whatever those steps do to the
                        // form.
                        var Rtg = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;
                        Rtg.LoadFromForm(form,true);
                        // The form is set to OK mode, menu "1282" is activated, and only then is
                        // the saved routing written back with LoadToFormWithDuplicate.
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        ConnectionHolder.Application.Menus.Item("1282").Activate();
                        Rtg.LoadToFormWithDuplicate(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }
            }
            catch (NoLicenceException licenceEx)
            {
                // Licence failures show their own message as a short error. They must be caught
                // before the general Exception handler, which would otherwise take them.
                ConnectionHolder.Application.StatusBar.SetText(licenceEx.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            catch (Exception ex)
            {
                // All other exceptions are reported through the
                // "DORBEFEN_Routing_ContextMenuError" message key with the exception text.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_Routing_ContextMenuError", ex.Message);
            }
            finally
            {
                ev.Freeze(false);
            }

        }

        /// <summary>
        /// Looks for the first selected operations-matrix row, searching in row order from 0, and
        /// passes it to OperationsRowChanged so the operation property grid shows that operation
        /// again after a LoadToForm.
        /// </summary>
        public void RestoreOperationPropertiesWindow(SAPbouiCOM.Form frm)
        {
            int operationRowPos = ((Matrix)frm.Items.Item("rtgOprMtx").Specific).GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
            RoutingEventHandler.OperationsRowChanged(frm, operationRowPos);
        }
    }
}
