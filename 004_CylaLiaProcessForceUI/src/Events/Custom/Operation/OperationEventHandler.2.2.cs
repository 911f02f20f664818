/*
 * Reacts after a choose-from-list selection on the operation form by copying the chosen codes into
 * an operation bean and writing the bean back to the form. The "PerRes" data table is first copied
 * into the "@DORBEFEN_OPR3" data source. A bean is then loaded from the form, and the switch on
 * the list UID decides which header field or bean line receives the selected values. Finally the
 * bean is reloaded into the form, unless the resource-property branch has already refreshed it,
 * and an OK-mode form is moved to update mode. The form stays frozen throughout and is unfrozen in
 * the outer finally, even on an early return.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Operation;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [LogException(AttributeExclude = true, AttributePriority = 2000)]
    [EnableEvent("DORBEFEN_Operation")]
    public partial class OperationEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                frm.Freeze(true);
                ChooseFromListEvent cfl = itemEvent.CFL_Event;
                // A null selection, for example a cancelled list, returns here; the finally block
                // still unfreezes the form.
                if (cfl.SelectedObjects == null) return;
                // Only the CFL_4/CFL_5 branch clears this, because it refreshes the form itself.
                bool reloadFormNeeded = true;
                DataTable perResDataTable = frm.DataSources.DataTables.Item("PerRes");
                DBDataSource perResDBDataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OPR3");

                // The grid's data table is copied into the data source before LoadFromForm, so the
                // bean built next sees the grid's current resource-property rows.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(perResDataTable, perResDBDataSource,
                    columnNames: new List<string>() { "U_OprRscCode" }, sortColumns: new List<string>() { "U_LineNum" });


                // The bean starts empty and is filled from the form; every case below edits this
                // working copy rather than the form directly.
                IOperation operation = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otOperation) as IOperation;
                (operation as UIUDOBean).LoadFromForm(frm);
                switch (cfl.ChooseFromListUID)
                {
                    case "CFL_WordCode":
                        try
                        {
                            DataTable wordCodeDT = cfl.SelectedObjects;
                            // A second freeze on the event's form is released by the inner
                            // finally, while the outer freeze stays until the method ends.
                            itemEvent.CurrentForm.Freeze(true);
                            string wordCode = wordCodeDT.GetValue("U_WordCode", 0).ToString();
                            operation.OperationProperties.SetCurrentLine(itemEvent.Row - 1);
                            operation.OperationProperties.U_WordCode = wordCode;
                            (operation as UIUDOBean).LoadToForm(frm);
                            // In add mode the mode is left alone; in any other mode it is set to
                            // update so the change can be saved.
                            if (frm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                frm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }
                        break;
                    case "CFL_ResourcePropertiesWordCode":
                        try
                        {
                            DataTable wordCodeDT = cfl.SelectedObjects;
                            itemEvent.CurrentForm.Freeze(true);
                            string wordCode = wordCodeDT.GetValue("U_WordCode", 0).ToString();
                            string wordName = wordCodeDT.GetValue("U_WordName", 0).ToString();
                            DataTable resourceDataTable = frm.DataSources.DataTables.Item("PerRes");

                            // cfl.Row is a grid row, unlike the "Row - 1" used for the matrices,
                            // so it is mapped to the "PerRes" row first. The grid's line number,
                            // not its position, ties the row to the bean line.
                            var resourceGrid = frm.Items.Item("respeopGrd").Specific as Grid;
                            // Sorting or grouping can make the grid row differ from the data table
                            // row, so the row is translated before reading U_LineNum.
                            int resourceDataTableRow = resourceGrid.GetDataTableRowIndex(cfl.Row);
                            int lineNumForInsert = resourceDataTable.GetValue("U_LineNum", resourceDataTableRow);
                            IOperationResourceProperties operationResourceProperties = operation.OperationResourceProperties.FirstOrDefault(p =>
                               p.U_LineNum == lineNumForInsert);
                            // If no bean line carries that line number, the bean is unchanged and
                            // only the data table row below receives the code and name.
                            if (operationResourceProperties != null)
                            {
                                operationResourceProperties.U_WordCode = wordCode;
                            }

                            // The bean gets only the code, while the grid's table also gets the
                            // word name so the displayed row shows both.
                            resourceDataTable.SetValue("U_WordCode", resourceDataTableRow, wordCode);
                            resourceDataTable.SetValue("U_WordName", resourceDataTableRow, wordName);

                            (operation as UIUDOBean).LoadToForm(frm);
                            if (frm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                frm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }

                        break;
                    case "CFL_MacCode":
                        // The value is taken as dynamic and assigned to the machine code of line
                        // cfl.Row - 1 on the resources collection.
                        dynamic machineCode = cfl.SelectedObjects.GetValue("U_RscCode", 0);
                        operation.OperationResources.SetCurrentLine(cfl.Row - 1);
                        operation.OperationResources.U_MachineCode = machineCode;
                        break;
                    case "CFL_PropCode":
                        for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                        {
                            string prpCode = cfl.SelectedObjects.GetValue("U_OprPrpCode", i);
                            if (i == 0)
                                operation.OperationProperties.SetCurrentLine(cfl.Row - 1 + i);
                            else
                                operation.OperationProperties.Add();

                            operation.OperationProperties.U_PrpCode = prpCode;
                            // Each property line written here also gets the Equal condition type.
                            operation.OperationProperties.U_PrpConType = ConditionType.Equal;
                        }
                        break;
                    case "CFL_PropName":
                        // Same handling as CFL_PropCode: the first code replaces the clicked line,
                        // the rest are written after Add().
                        for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                        {
                            string prpCode = cfl.SelectedObjects.GetValue("U_OprPrpCode", i);
                            if (i == 0)
                                operation.OperationProperties.SetCurrentLine(cfl.Row - 1 + i);
                            else
                                operation.OperationProperties.Add();
                            operation.OperationProperties.U_PrpCode = prpCode;
                            operation.OperationProperties.U_PrpConType = ConditionType.Equal;

                        }
                        break;
                    case "CFL_ResCode":
                    case "CFL_ResName":
                        // The clicked row is kept for the editable-cell pass that runs after the
                        // reload.
                        int rowIndex = itemEvent.Row;
                        Matrix resMatrix = frm.Items.Item("Resources").Specific as Matrix;
                        for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                        {
                            string rscCode = cfl.SelectedObjects.GetValue("U_RscCode", i);
                            operation.OperationResources.SetCurrentLine(cfl.Row - 1 + i);
                            if ((operation.OperationResources as ChildBeans).IsRowFilled() && operation.OperationResources.U_RscCode != rscCode)
                            {
                                operation.OperationResources.Add();
                            }

                            try
                            {
                                // A line that already holds this code is cleared first, so the
                                // assignment below sets it from empty rather than to its current
                                // value.
                                if (operation.OperationResources.U_RscCode == rscCode)
                                {
                                    operation.OperationResources.U_RscCode = "";
                                }
                                operation.OperationResources.U_RscCode = rscCode;
                            }
                            catch (Exception ex)
                            {
                                // A failing assignment is reported on the status bar and the
                                // line's code is cleared; the loop goes on with the next
                                // selection.
                                ConnectionHolder.Application.StatusBar.SetText(ex.Message,
                                    BoMessageTime.bmt_Short,
                                    BoStatusBarMessageType.smt_Error);
                                operation.OperationResources.U_RscCode = "";
                            }
                        }

                        //Specific need for resource changing
                        CommonSetting resourceMatrixCommonSetting = resMatrix.CommonSetting;
                        (operation as UIUDOBean).LoadToForm(frm);

                        // After the reload, rows from the clicked row up to but not including
                        // RowCount are checked. Where the capacity checkbox is unchecked, the
                        // column at the index from GetCycleCapacityColumnNumber is made read-only.
                        int totalRows = resMatrix.RowCount;
                        Column considerCapacityColumn = resMatrix.Columns.Item("HCycCol");
                        int considerCapacityColumnIndex = GetCycleCapacityColumnNumber(resMatrix);
                        for (int i = rowIndex; i < totalRows; i++)
                        {
                            int in1 = i;
                            string capacityColumn = (considerCapacityColumn.Cells.Item(in1).Specific as CheckBox)
                                .Checked
                                ? "Y"
                                : "N";
                            int in2 = i;
                            if (capacityColumn.Equals("N"))
                                resourceMatrixCommonSetting.SetCellEditable(in2, considerCapacityColumnIndex, false);
                        }
                        break;
                    case"CFL_Project":
                    {
                          // The project and the five distribution-rule cases all write the first
                          // selected row's code to resource line itemEvent.Row - 1.
                          operation.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                          operation.OperationResources.U_Project =
                                cfl.SelectedObjects.GetValue("PrjCode", 0);
                        break;
                    }
                    case"CFL_Dim1":
                    {
                        // Each Dim case writes the same OcrCode column, from dimension 1 to 5,
                        // into U_OcrCode through U_OcrCode5.
                        operation.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        operation.OperationResources.U_OcrCode =
                                cfl.SelectedObjects.GetValue("OcrCode", 0);
                        break;
                    }
                    case"CFL_Dim2":
                    {
                        operation.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        operation.OperationResources.U_OcrCode2 =
                                cfl.SelectedObjects.GetValue("OcrCode", 0);
                        break;
                    }
                    case"CFL_Dim3":
                    {
                        operation.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        operation.OperationResources.U_OcrCode3 =
                                cfl.SelectedObjects.GetValue("OcrCode", 0);
                        break;
                    }
                    case"CFL_Dim4":
                    {
                        operation.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        operation.OperationResources.U_OcrCode4 =
                                cfl.SelectedObjects.GetValue("OcrCode", 0);
                        break;
                    }
                    case"CFL_Dim5":
                    {
                        operation.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        operation.OperationResources.U_OcrCode5 =
                                cfl.SelectedObjects.GetValue("OcrCode", 0);
                        break;
                    }
                    
                    case "CFL_4":
                    case "CFL_5":
                        {
                            var grid = frm.Items.Item("respeopGrd").Specific as Grid;
                            // The grid row is translated to its data table row, which gives the
                            // resource code and line number identifying the bean line.
                            var currentDataTableRowNumber = grid.GetDataTableRowIndex(itemEvent.Row);
                            var dataTable = grid.DataTable;
                            int oprRscCode = dataTable.GetValue("U_OprRscCode", currentDataTableRowNumber);
                            string currentPrpCode = dataTable.GetValue("U_PrpCode", currentDataTableRowNumber);
                            int lineNum = dataTable.GetValue("U_LineNum", currentDataTableRowNumber);
                            // Bean positions whose resource code and line number both match;
                            // First() below throws InvalidOperationException if there are none.
                            var lineNumbers = operation.OperationResourceProperties.Where(p => p.U_OprRscCode == oprRscCode && p.U_LineNum == lineNum).Select(p=> (p as ChildBeans).CurrentPos);
                            for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                            {
                                string prpCode = cfl.SelectedObjects.GetValue("U_RscPrpCode", i);

                                if (i == 0)
                                {
                                    // The first code overwrites the matched line, then Add() opens
                                    // a line preset with the resource code. Each later code fills
                                    // that open line and adds another. Two selections therefore
                                    // give the matched line, one new line with the second code,
                                    // and a further line holding only the resource code.
                                    operation.OperationResourceProperties.SetCurrentLine(lineNumbers.First());

                                    operation.OperationResourceProperties.U_PrpCode = prpCode;
                                    operation.OperationResourceProperties.Add();
                                    operation.OperationResourceProperties.U_OprRscCode = oprRscCode;

                                }
                                else
                                {

                                    operation.OperationResourceProperties.U_OprRscCode = oprRscCode;
                                    operation.OperationResourceProperties.U_PrpCode = prpCode;
                                    operation.OperationResourceProperties.Add();
                                }
                            }
                            // This branch reloads without combo boxes, so the general reload at
                            // the end is skipped.
                            reloadFormNeeded = false;
                            (operation as IUIOperation).LoadToFormWithoutComboBoxes(frm);
                            Dictionary<string, string> conditions = new Dictionary<string, string>();
                            conditions.Add("U_OprRscCode", oprRscCode.ToString());
                            // The grid's table is emptied and refilled only from data source rows
                            // with this resource code, then the property and word name columns are
                            // filled in.
                            dataTable.Rows.Clear();
                            DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(perResDataTable, perResDBDataSource, conditions, null);
                            FillResPropname(frm);
                            FillResWordName(frm);
                        }

                        break;
                    case "CFL_TestProtocolNo":
                        // A header field, so no line is made current.
                        operation.U_TestProtocolNo =
                                cfl.SelectedObjects.GetValue("U_TestPrclCode", 0);

                        break;
                } 

                // Cases that already called LoadToForm load again here, since only CFL_4/CFL_5
                // clears the flag.
                if (reloadFormNeeded)
                {
                    (operation as UIUDOBean).LoadToForm(frm);
                }
                // Any change from a selection takes an OK-mode form into update mode, so the form
                // can be saved.
                if (frm.Mode == BoFormMode.fm_OK_MODE) frm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            catch (UDOException ex)
            {
                // Only UDOException is caught and shown on the status bar; other exceptions pass
                // out after the finally block.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message,
                    BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Releases the freeze from the start of the method on every path, including the
                // early return for an empty selection.
                frm.Freeze(false);
            }
        }

       
    }
}
