/*
 * Reacts to context-menu clicks on the routing form after they happen, and edits the routing's
 * operations matrix and three related grids through a routing object. Each row edit follows the
 * same path. It builds a fresh routing object and fills it from the form. It then inserts or
 * deletes a row in the matching collection, at a position found by RoutingHelper, and writes the
 * object back to the form. Finally it refreshes the dependent grids and puts a form that is not in
 * add mode into update mode. Other menu IDs open the costed-route form, open an operation-relation
 * form driven by a RoutingOperationRelationManager, or copy the current routing into a new record.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    /// <summary>
    /// Handles context-menu events for the routing form. All of the work happens in the after-click
    /// handler, and nothing is done before the click.
    /// </summary>
    [EnableEvent("DORBEFEN_Routing")]
    internal class RoutingContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Left empty, so the menu's normal processing goes ahead unchanged.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The active form is captured once here and unfrozen in the outer finally block. Later
            // steps act on menuEvent.CurrentForm, which need not be the same object.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // After the costed-route form is opened, the checks below still run against the
                // same event.
                if (menuEvent.MenuUID == "DORBEFEN_CostedRoute")
                {
                    FormDispatcher.Dispatch("DORBEFEN_CostedRoute").LoadForm();
                }
                // NotApplicable means the click was not an add-row or delete on a matrix or grid
                // that the manager recognises, so the whole row-editing block is skipped.
                var ContextMenuEventType = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
                if (ContextMenuEventType != MatrixContextMenuManager.ContextMenuEventType.NotApplicable)
                {
                    var matrixUID = MatrixContextMenuManager.GetMatrixUid(menuEvent);
                    // The operations matrix branch treats rowNo as 1-based and subtracts one for
                    // the collection position. The grid branches use it directly as a data table
                    // row index.
                    var rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                    if (matrixUID == "rtgOprMtx")
                    {
                        // A new object is built on every click and filled from the form. The form,
                        // not this handler, holds the routing state between clicks.
                        var udoRouting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                        (udoRouting as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        if (ContextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                        {
                            // Clicking the last operation does nothing. For example, with 3
                            // operations, a click on row 2 inserts a new line at position 1, while
                            // a click on row 3 is skipped.
                            if (rowNo != udoRouting.Operations.Count)
                            {
                                udoRouting.Operations.AddRowAtPos(rowNo - 1);
                                // The inserted line becomes the current line before the object is
                                // written back to the form.
                                udoRouting.Operations.SetCurrentLine(rowNo - 1);
                                (udoRouting as UIUDOBean).LoadToForm(menuEvent.CurrentForm);

                                // A form in add mode stays in add mode. Any other mode becomes
                                // update mode, so the inserted or deleted row is treated as an
                                // unsaved change. The same rule follows every edit below.
                                if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        else if (ContextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
                        {
                            // Grid contents are written into their DB data sources before the
                            // object is written back and the matrix is reloaded.
                            RoutingEventHandler.SaveAllGridsToDBDataSource(menuEvent.CurrentForm, true);

                            // The delete needs a position of at least 0 and must not be the last
                            // operation. With 4 operations, rows 1 to 3 can be deleted and row 4
                            // cannot.
                            if (rowNo - 1 >= 0 && rowNo != udoRouting.Operations.Count)
                            {
                                udoRouting.Operations.DelRowAtPos(rowNo - 1);
                                (udoRouting as UIUDOBean).LoadToForm(menuEvent.CurrentForm);

                                if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    else if (matrixUID == "rtgOPrGrd")
                    {
                        // The operation-properties grid is bound to a data table, not to the DB
                        // data source. Its rows are copied into @DORBEFEN_RTG2 before LoadFromForm,
                        // so the routing object sees the edits the user has made in the grid.
                        var oprDT = menuEvent.CurrentForm.DataSources.DataTables.Item("OprPrpDT");
                        var dbDS = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                        // Only these three columns are copied from the grid's data table into the
                        // data source.
                        List<string> ColumnUids = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprDT, dbDS, ColumnUids);
                        var udoRouting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                        (udoRouting as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                        if (ContextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                        {
                            // The last grid row is never a target. With 5 rows in the data table,
                            // only rows 0 to 3 trigger an insert.
                            if (rowNo < oprDT.Rows.Count - 1)
                            {
                                // The operation code and property code of the clicked grid row are
                                // used to find the matching line in the object's
                                // OperationProperties collection.
                                int opercode = oprDT.GetValue("U_RtgOprCode", rowNo);
                                string prpCode = oprDT.GetValue("U_PrpCode", rowNo);
                                // The new property line is inserted at the position returned here.
                                // This add path does not check the value for -1, unlike the delete
                                // path.
                                var propRowNo = RoutingHelper.GetOperationPropertyRowNo(udoRouting, udoRouting.U_RtgCode, opercode, prpCode);
                                udoRouting.OperationProperties.AddRowAtPos(propRowNo);
                                udoRouting.OperationProperties.SetCurrentLine(propRowNo);
                                udoRouting.OperationProperties.U_RtgOprCode = opercode;
                                // A new property line gets only its operation code and an Equals
                                // condition type. Its other fields stay at their defaults.
                                udoRouting.OperationProperties.U_PrpConType = ConditionType.Equals;
                                (udoRouting as UIUDOBean).LoadToForm(menuEvent.CurrentForm);
                                // Writing the object back reloads the form. This call then
                                // re-selects the current operation, so the properties grid is
                                // filled again for that operation.
                                RestoreOperationPropertiesWindow(menuEvent.CurrentForm);
                                if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        else if (ContextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
                        {
                            // Deletion needs a non-empty table and a row index from 0 up to, but
                            // not including, the last row.
                            if (oprDT.Rows.Count != 0 && rowNo >= 0 && rowNo < oprDT.Rows.Count - 1)
                            {
                                int opercode = oprDT.GetValue("U_RtgOprCode", rowNo);
                                string prpCode = oprDT.GetValue("U_PrpCode", rowNo);
                                int propRowNo = RoutingHelper.GetOperationPropertyRowNo(udoRouting, udoRouting.U_RtgCode, opercode, prpCode);
                                // A result of -1 means no matching property line was found in the
                                // object, and nothing is deleted or reloaded.
                                if (propRowNo != -1)
                                {
                                    udoRouting.OperationProperties.DelRowAtPos(propRowNo);
                                    (udoRouting as UIUDOBean).LoadToForm(menuEvent.CurrentForm);
                                    RestoreOperationPropertiesWindow(menuEvent.CurrentForm);
                                    if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                            }
                        }
                    }
                    else if (matrixUID == "rtgRscGrd")
                    {
                        // The resource grid's data table is read directly. It is not copied into a
                        // DB data source first, unlike the properties grid.
                        var udoRouting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                        (udoRouting as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        var oprRscDT = menuEvent.CurrentForm.DataSources.DataTables.Item("OprRscDT");

                        if (ContextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                        {
                            // As in the properties grid, the last row of the resource data table
                            // never triggers an insert.
                            if (rowNo < oprRscDT.Rows.Count - 1)
                            {
                                int opercode = oprRscDT.GetValue("U_RtgOprCode", rowNo);
                                int oprRscCode = oprRscDT.GetValue("U_RtgOprRscCode", rowNo);
                                string RscCode = oprRscDT.GetValue("U_RscCode", rowNo);
                                // The line is located by operation code, operation-resource code
                                // and resource code together, and the new resource line is
                                // inserted at that position.
                                int resourceRowNo = RoutingHelper.GetOperationResourceRowNo(udoRouting, udoRouting.U_RtgCode, opercode, oprRscCode, RscCode);
                                udoRouting.OperationResources.AddRowAtPos(resourceRowNo);
                                udoRouting.OperationResources.SetCurrentLine(resourceRowNo);
                                udoRouting.OperationResources.U_RtgOprCode = opercode;
                                (udoRouting as CylaLia.ProcessForce.API.Documents.Routing.Routing).LoadToFormVithoutComboBoxesClearingDT(menuEvent.CurrentForm);

                                RoutingEventHandler.ResourceComboBoxChanged(menuEvent.CurrentForm, opercode, true);
                                if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        else if (ContextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
                        {
                            if (oprRscDT.Rows.Count != 0 && rowNo >= 0 && rowNo < oprRscDT.Rows.Count - 1)
                            {
                                int opercode = oprRscDT.GetValue("U_RtgOprCode", rowNo);
                                int oprRscCode = oprRscDT.GetValue("U_RtgOprRscCode", rowNo);
                                string RscCode = oprRscDT.GetValue("U_RscCode", rowNo);
                                int resourceRowNo = RoutingHelper.GetOperationResourceRowNo(udoRouting, udoRouting.U_RtgCode, opercode, oprRscCode, RscCode);
                                // -1 from the lookup means the resource line is not in the object,
                                // so the form is left untouched.
                                if (resourceRowNo != -1)
                                {
                                    udoRouting.OperationResources.DelRowAtPos(resourceRowNo);
                                    (udoRouting as CylaLia.ProcessForce.API.Documents.Routing.Routing).LoadToFormVithoutComboBoxesClearingDT(menuEvent.CurrentForm);

                                    RoutingEventHandler.ResourceComboBoxChanged(menuEvent.CurrentForm, opercode, true);
                                    if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                            }
                        }
                    }
                    else if (matrixUID == "rtgRPrGrd")
                    {
                        // The resource-properties grid depends on the row selected in the resource
                        // grid. That is why each edit here ends by refreshing through that
                        // selection.
                        var udoRouting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                        (udoRouting as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        var dt = menuEvent.CurrentForm.DataSources.DataTables.Item("OprRPrDT");
                        if (ContextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                        {
                            // The last data table row is excluded, just as in the other grids.
                            if (rowNo < dt.Rows.Count - 1)
                            {
                                int opercode = dt.GetValue("U_RtgOprCode", rowNo);
                                int oprRscCode = dt.GetValue("U_RtgOprRscCode", rowNo);
                                string PrpCode = dt.GetValue("U_PrpCode", rowNo);
                                // The lookup key is the operation code, operation-resource code
                                // and property code. The new line copies the first two codes and
                                // gets an Equals condition type.
                                int resourcePropRowNo = RoutingHelper.GetOperationResourcePropertyRowNo(udoRouting, udoRouting.U_RtgCode, opercode, oprRscCode, PrpCode);
                                udoRouting.OperationResourceProperties.AddRowAtPos(resourcePropRowNo);
                                udoRouting.OperationResourceProperties.SetCurrentLine(resourcePropRowNo);
                                udoRouting.OperationResourceProperties.U_RtgOprCode = opercode;
                                udoRouting.OperationResourceProperties.U_RtgOprRscCode = oprRscCode;
                                udoRouting.OperationResourceProperties.U_PrpConType = ConditionType.Equals;
                                (udoRouting as CylaLia.ProcessForce.API.Documents.Routing.Routing).LoadToFormVithoutComboboxes(menuEvent.CurrentForm);
                                dt.Rows.Clear();
                                //save current selected row in resource grid to set it again after saving rtgRPrGrd
                                var oprRscGrd = (Grid)menuEvent.CurrentForm.Items.Item("rtgRscGrd").Specific;
                                // The first selected row of the resource grid, in selection order,
                                // is passed back in to rebuild the resource-properties grid.
                                RoutingEventHandler.ResourcesRowChanged(menuEvent.CurrentForm, oprRscGrd.Rows.SelectedRows.Item(0, BoOrderType.ot_SelectionOrder), true);
                                if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        else if (ContextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
                        {
                            // Deletion follows the same bounds as the other grids: a non-empty
                            // table and an index below the last row.
                            if (dt.Rows.Count != 0 && rowNo >= 0 && rowNo < dt.Rows.Count - 1)
                            {
                                int opercode = dt.GetValue("U_RtgOprCode", rowNo);
                                int oprRscCode = dt.GetValue("U_RtgOprRscCode", rowNo);
                                string PrpCode = dt.GetValue("U_PrpCode", rowNo);
                                int rsourcePropRowNo = RoutingHelper.GetOperationResourcePropertyRowNo(udoRouting, udoRouting.U_RtgCode, opercode, oprRscCode, PrpCode);
                                if (rsourcePropRowNo != -1)
                                {
                                    // The line is removed only after the lookup found it. The form
                                    // is then reloaded and the grid refilled from the selected
                                    // resource row.
                                    udoRouting.OperationResourceProperties.DelRowAtPos(rsourcePropRowNo);
                                    (udoRouting as CylaLia.ProcessForce.API.Documents.Routing.Routing).LoadToFormVithoutComboboxes(menuEvent.CurrentForm);
                                    dt.Rows.Clear();
                                    //save current selected row in resource grid to set it again after saving rtgRPrGrd
                                    var oprRscGrd = (Grid)menuEvent.CurrentForm.Items.Item("rtgRscGrd").Specific;
                                    RoutingEventHandler.ResourcesRowChanged(menuEvent.CurrentForm, oprRscGrd.Rows.SelectedRows.Item(0, BoOrderType.ot_SelectionOrder), true);
                                    if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                            }
                        }
                    }
                    // The context menu is disposed whenever the event type applied, even if the
                    // matrix ID matched none of the branches above.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                // Relation menus carry the operation row index as a suffix after the prefix. For
                // example, "_RTGOPERReL3" selects child row 3.
                if (menuEvent.MenuUID.StartsWith("_RTGOPERReL"))
                {
                    var ChildForm = menuEvent.CurrentForm;
                    try
                    {
                        // The form is frozen here and again in the outer block. This inner finally
                        // unfreezes it before the outer one runs.
                        ChildForm.Freeze(true);
                        var Routing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                        var handler = new RoutingOperationRelationManager();
                        (Routing as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);
                        var childRowIndex = menuEvent.MenuUID.Replace("_RTGOPERReL", "");

                        // int.TryParse always assigns its out value. A suffix that does not parse
                        // therefore gives 0, not the initial 1.
                        var rowIndex = 1;
                        int.TryParse(childRowIndex, out rowIndex);
                        // The operation is taken from the object's rtgOprMtx child collection at
                        // the parsed index. It is used as the relation's base operation.
                        var operation = ((Routing as UDOBean).Childs["rtgOprMtx"].Childs[rowIndex] as CylaLia.ProcessForce.API.Common.RoutingOperationRelations.IBaseOperationRelation);
                        handler.UDO = (Routing as UDOBean);
                        handler.Operation = operation;
                        handler.RelationHolder = (Routing.Relations as CylaLia.ProcessForce.API.Common.RoutingOperationRelations.IRoutingOperationRelationsHelper);
                        // The relation form is loaded before its UniqueID is given to the handler.
                        // Initialize runs last, after every handler property has been set.
                        var relationForm = FormDispatcher.Dispatch("DORBEFEN_MOR_OPR_REL").LoadForm();
                        handler.ParentForm = ChildForm.UniqueID;
                        handler.U_FormUID = relationForm.UniqueID;
                        handler.Initialize(relationForm);

                    }
                    finally
                    {
                        ChildForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is shown as a status-bar error under this
                // message key and is not rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Routing_ContextMenuError", ex.Message);
            }
            finally
            {
                // Runs on success and failure alike, releasing the freeze set at the start on the
                // captured active form.
                form.Freeze(false);
            }

            // Duplication runs outside the try/catch above. An exception here is not shown on the
            // status bar and leaves this method, although the finally block still unfreezes the
            // form.
            if (menuEvent.MenuUID == "_duplicate")
            {
                try
                {
                    menuEvent.CurrentForm.Freeze(true);
                    // The current record's values are read into a separate object before the form
                    // changes mode, so they survive the switch to a new record.
                    IRouting cloned = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing);
                    (cloned as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    // The form is set to OK mode before the menu is activated, so it does not stay
                    // in update mode at that point.
                    menuEvent.CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                    // The object read earlier is then written into the new, empty record, giving
                    // an unsaved copy of the routing.
                    ConnectionHolder.Application.Menus.Item("1282").Activate(); //Add new
                    (cloned as UIUDOBean).LoadToForm(menuEvent.CurrentForm);
                }
                finally
                {
                    menuEvent.CurrentForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Re-runs the operation row-change logic for the selected operation. Grids that depend on
        /// the selected operation are rebuilt after the form has been reloaded from the object.
        /// </summary>
        public void RestoreOperationPropertiesWindow(Form frm)
        {
            var rtgOprDec = ((Matrix)frm.Items.Item("rtgOprMtx").Specific);
            // GetNextSelectedRow starting from 0 in row order returns the first selected row of
            // the operations matrix.
            var selectedRow = rtgOprDec.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);

            RoutingEventHandler.OperationsRowChanged(frm, selectedRow);
        }
    }
}
