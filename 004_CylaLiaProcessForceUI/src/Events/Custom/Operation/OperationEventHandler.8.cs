/*
 * Handles selections made in choose-from-list dialogs on the operation form. The handler first
 * copies the resource-property grid into its DB data source and builds an operation document from
 * the current form. It then writes the chosen values into the header, property, resource or
 * resource-property lines, depending on which chooser fired, and writes the document back to the
 * form. Most branches rely on one shared LoadToForm at the end. The resource-property branch
 * reloads the form and grid itself and clears upadteUdo to skip that step. The form stays frozen
 * throughout, and UDOException messages are shown on the status bar.
 */
using CylaLia.Core2.DI;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Operation;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Forms.Shared;
using CylaLia.ProcessForce.UI.Events.Custom.Operation.Repository;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public partial class OperationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Matrix rows in itemEvent.Row are 1-based while child lines are 0-based, so most branches
        /// select line Row - 1; for example, a pick made on matrix row 3 edits line index 2.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The outer finally unfreezes the form, so it is redrawn even when a branch
                // throws.
                frm.Freeze(true);
                var choseFromListEvent = itemEvent.CFL_Event;

                // When nothing was selected, SelectedObjects is null and neither the document nor
                // the form mode is touched.
                if (choseFromListEvent.SelectedObjects != null)
                {
                    // Only the resource-property branch clears this flag, because it reloads the
                    // form and grid on its own.
                    bool upadteUdo = true;
                    CylaLia.ProcessForce.API.Documents.Operation.IOperation operation = null;
                    DataTable respeop = this.frm.DataSources.DataTables.Item("PerRes");
                    DBDataSource dbdresp = frm.DataSources.DBDataSources.Item("@DORBEFEN_OPR3");
                    // The "PerRes" grid table is copied into the @DORBEFEN_OPR3 data source first,
                    // keyed by resource code and line number. Without this, LoadFromForm would
                    // miss property edits made in the grid since the last load.
                    CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.CopyDataTableToDBDataSource(respeop, dbdresp, new List<string>() { UDOFields.DORBEFEN_OPR3.U_OprRscCode }, new List<string>() { UDOFields.DORBEFEN_OPR3.U_LineNum });
                    // An empty document is created and filled from the form, so the selection is
                    // applied on top of unsaved edits rather than the stored record.
                    operation = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TTECHNOLOGIEDOCUMENTPARAMETER) as CylaLia.ProcessForce.API.Documents.Operation.IOperation;
                    (operation as UIUDOBean).LoadFromForm(this.frm);

                    // The branch is picked by the UID of the chooser that fired; an unknown UID
                    // changes no field but still reaches the final reload and mode switch.
                    switch (choseFromListEvent.ChooseFromListUID)
                    {
                        //CFLs from Header of Operation
                        case "CFL_WordCode": //wordcode
                            {
                                try
                                {
                                    var selObj = choseFromListEvent.SelectedObjects;
                                    itemEvent.CurrentForm.Freeze(true);
                                    // Only the first selected row is used, even if several were
                                    // chosen.
                                    string wordCode = selObj.GetValue(UDOFields.DORBEFEN_CONFIGURATION_PARAMETER.U_WordCode, 0).ToString();
                                    // The header word code is stored on the property line at the
                                    // clicked row.
                                    operation.OperationProperties.SetCurrentLine(itemEvent.Row - 1);
                                    operation.OperationProperties.U_WordCode = wordCode;
                                    (operation as UIUDOBean).LoadToForm(this.frm);
                                    // A record being added stays in add mode; otherwise the form
                                    // is marked as changed.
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
                            }
                        case "CFL_ResourcePropertiesWordCode": //Resource Properties Wordcode
                            {
                                try
                                {
                                    var selObj = choseFromListEvent.SelectedObjects;
                                    itemEvent.CurrentForm.Freeze(true);
                                    string wordCode = selObj.GetValue(UDOFields.DORBEFEN_CONFIGURATION_PARAMETER.U_WordCode, 0).ToString();
                                    // The name is written only to the grid cells, since the
                                    // document receives just the code.
                                    string wordName = selObj.GetValue(UDOFields.DORBEFEN_CONFIGURATION_PARAMETER.U_WordName, 0).ToString();
                                    var respeop1 = this.frm.DataSources.DataTables.Item("PerRes");
                                    // The grid row is mapped to its U_OprRscCode and U_LineNum, so the
                                    // matching resource property is found by resource and line number
                                    // rather than by row position.
                                    int lineNumForInsert = respeop1.GetValue("U_LineNum", choseFromListEvent.Row);
                                    int oprRscCode = respeop1.GetValue("U_OprRscCode", choseFromListEvent.Row);
                                    // If no resource property has this resource and line number, only
                                    // the grid cells are updated and the document is left unchanged.
                                    var or = operation.OperationResourceProperties.FirstOrDefault(p => p.U_OprRscCode == oprRscCode && p.U_LineNum == lineNumForInsert);
                                    if (or != null)
                                        or.U_WordCode = wordCode;
                                    respeop1.SetValue("U_WordCode", choseFromListEvent.Row, wordCode);
                                    respeop1.SetValue("U_WordName", choseFromListEvent.Row, wordName);
                                    (operation as UIUDOBean).LoadToForm(this.frm);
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
                            }
                        // Only the first selected machine is used, and it goes to the resource
                        // line at the clicked row.
                        case "CFL_MacCode": //Machine Code
                            {
                                var value = choseFromListEvent.SelectedObjects.GetValue(UDOFields.DORBEFEN_CONFIGURATION_MACHINE.U_RscCode, 0);
                                operation.OperationResources.SetCurrentLine(choseFromListEvent.Row - 1);
                                operation.OperationResources.U_MachineCode = value;
                                break;
                            }
                        case "CFL_PropCode": //Properties
                            {
                                for (int i = 0; i < choseFromListEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    string propCode =
                                        choseFromListEvent.SelectedObjects.GetValue("U_OprPrpCode", i);
                                    if (i == 0)
                                        operation.OperationProperties.SetCurrentLine(choseFromListEvent.Row - 1 + i);
                                    else
                                        operation.OperationProperties.Add();
                                    operation.OperationProperties.U_PrpCode = propCode;
                                    operation.OperationProperties.U_PrpConType = ConditionType.Eq;
                                }
                                break;
                            }
                        // Selections are read by U_OprPrpCode and fill lines exactly as the
                        // property-code chooser does.
                        case "CFL_PropName": //Properties Name
                            {
                                for (int i = 0; i < choseFromListEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    string propCode =
                                        choseFromListEvent.SelectedObjects.GetValue("U_OprPrpCode", i);
                                    if (i == 0)
                                        operation.OperationProperties.SetCurrentLine(choseFromListEvent.Row - 1 + i);
                                    else
                                        operation.OperationProperties.Add();
                                    operation.OperationProperties.U_PrpCode = propCode;
                                    operation.OperationProperties.U_PrpConType = ConditionType.Eq;
                                }
                                break;
                            }
                        case "CFL_ResCode": //Resources
                        case "CFL_ResName": //Resources Name
                            {
                                var selObj = choseFromListEvent.SelectedObjects;

                                var rowNr = itemEvent.Row;

                                var lineIndex = rowNr - 1;
                                for (int itt = 0; itt < selObj.Rows.Count; itt++)
                                {
                                    // A line is reused while lineIndex is inside the collection;
                                    // otherwise a new line is appended and becomes current.
                                    if (operation.OperationResources.Count > lineIndex)
                                        operation.OperationResources.SetCurrentLine(lineIndex);
                                    else
                                        operation.OperationResources.Add();
                                    string rscCode = selObj.GetValue(UDOFields.DORBEFEN_CONFIGURATION_MACHINE.U_RscCode, itt);
                                    try
                                    {
                                        // Clearing the code first means the setter below always
                                        // receives a value different from the current one.
                                        if (operation.OperationResources.U_RscCode == rscCode)
                                        {
                                            operation.OperationResources.U_RscCode = string.Empty;
                                        }
                                        operation.OperationResources.U_RscCode = rscCode;
                                        // The index advances only after a successful assignment,
                                        // so a rejected code leaves its line to be reused by the
                                        // next selection.
                                        lineIndex++;
                                    }
                                    catch (Exception exc)
                                    {
                                        string rscName =
                                            selObj.GetValue(UDOFields.DORBEFEN_CONFIGURATION_MACHINE.U_RscName, itt);
                                        CylaLia.Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(
                                            rscCode + " " + rscName + " - " + exc.Message, BoMessageTime.bmt_Short, false);
                                    }
                                }
                                // After reloading, cycle-capacity cells on rows rowNr through
                                // RowCount - 1 are made read-only wherever the HCycCol checkbox is
                                // unchecked.
                                var matrix = frm.Items.Item("Resources").Specific as Matrix;
                                CommonSetting settings = matrix.CommonSetting;
                                (operation as UIUDOBean).LoadToForm(this.frm);
                                var resLen = matrix.RowCount;
                                var cycCol = matrix.Columns.Item("HCycCol");
                                // This column index is the one passed to SetCellEditable for each
                                // row.
                                var colNumber = GetCycleCapacityColumnNumber(matrix);
                                for (int j = rowNr; j < resLen; j++)
                                {
                                    int jj = j;
                                    // The checkbox state is mapped to "Y" or "N", and only "N"
                                    // changes editability; checked rows keep their current
                                    // setting.
                                    var og = (cycCol.Cells.Item(jj).Specific as CheckBox).Checked ? "Y" : "N";
                                    var jjj = j;
                                    if (og.Equals("N"))
                                        settings.SetCellEditable(jjj, colNumber, false);
                                }

                                break;
                            }
                        // The first selected project code goes to the resource line at the clicked
                        // row.
                        case "CFL_Project": //Project Code
                            {
                                operation.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                                operation.OperationResources.U_Project =
                                    choseFromListEvent.SelectedObjects.GetValue("PrjCode", 0);
                                break;
                            }
                        // Dim1 to Dim5 each write the first selected OcrCode to their own field,
                        // U_OcrCode through U_OcrCode5, on the clicked resource line.
                        case "CFL_Dim1":
                            {
                                operation.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                                operation.OperationResources.U_OcrCode =
                                    choseFromListEvent.SelectedObjects.GetValue("OcrCode", 0);
                                break;
                            }
                        case "CFL_Dim2":
                            {
                                operation.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                                operation.OperationResources.U_OcrCode2 =
                                    choseFromListEvent.SelectedObjects.GetValue("OcrCode", 0);
                                break;
                            }
                        case "CFL_Dim3":
                            {
                                operation.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                                operation.OperationResources.U_OcrCode3 =
                                    choseFromListEvent.SelectedObjects.GetValue("OcrCode", 0);
                                break;
                            }
                        case "CFL_Dim4":
                            {
                                operation.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                                operation.OperationResources.U_OcrCode4 =
                                    choseFromListEvent.SelectedObjects.GetValue("OcrCode", 0);
                                break;
                            }
                        case "CFL_Dim5":
                            {
                                operation.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                                operation.OperationResources.U_OcrCode5 =
                                    choseFromListEvent.SelectedObjects.GetValue("OcrCode", 0);
                                break;
                            }
                        //CFLs from Matrix People
                        case "CFL_4": //resource property condition code input
                        case "CFL_5": //resource property value input
                            {
                                // The grid row is translated with GetDataTableRowIndex because the
                                // visible grid row and the data table row can differ.
                                var respeop1 = frm.Items.Item("respeopGrd").Specific as Grid;
                                var currentIndex = respeop1.GetDataTableRowIndex(itemEvent.Row);
                                var dataTable = respeop1.DataTable;

                                int oprRscCode = dataTable.GetValue(UDOFields.DORBEFEN_OPR3.U_OprRscCode, currentIndex);
                                int lineNum = dataTable.GetValue(UDOFields.DORBEFEN_OPR3.U_LineNum, currentIndex);

                                // Positions are taken from the loaded document lines that match
                                // the row's resource and line number. The query runs only when
                                // First() is called, and the clicked row must match an existing
                                // line.
                                var resPropline = operation.OperationResourceProperties
                                    .Where(p => p.U_OprRscCode == oprRscCode && p.U_LineNum == lineNum)
                                    .Select(p => (p as ChildBeans).CurrentPos);

                                for (int i = 0; i < choseFromListEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    string rscPrpCode = choseFromListEvent.SelectedObjects.GetValue("U_RscPrpCode", i);
                                    // The first pick is written to the matched line, then a new
                                    // line is added and tagged with the resource code. Each later
                                    // pick fills that pending line and adds another. With one
                                    // pick, the matched line gets the code and a new line holding
                                    // only the resource code follows.
                                    if (i == 0)
                                    {
                                        operation.OperationResourceProperties.SetCurrentLine(resPropline.First());
                                        operation.OperationResourceProperties.U_PrpCode = rscPrpCode;
                                        operation.OperationResourceProperties.Add();
                                        operation.OperationResourceProperties.U_OprRscCode = oprRscCode;
                                    }
                                    else
                                    {
                                        operation.OperationResourceProperties.U_OprRscCode = oprRscCode;
                                        operation.OperationResourceProperties.U_PrpCode = rscPrpCode;
                                        operation.OperationResourceProperties.Add();
                                    }
                                }

                                // LoadToFormWithoutComboBoxes replaces the shared final reload for
                                // this branch.
                                upadteUdo = false;
                                (operation as IUIOperation).LoadToFormWithoutComboBoxes(this.frm);
                                // The filter keeps only data-source rows of this resource, so the
                                // grid is rebuilt showing just its properties.
                                var valData = new Dictionary<string, string>();
                                valData.Add(UDOFields.DORBEFEN_OPR3.U_OprRscCode, oprRscCode.ToString());
                                // The grid's rows are cleared before copying so the filtered rows
                                // do not append to the old ones.
                                dataTable.Rows.Clear();
                                CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(respeop, dbdresp, valData, null);
                                // Property names and word names are filled after the copy, once
                                // the grid holds the rebuilt rows.
                                FillResPropname(this.frm);
                                FillResWordName(this.frm);
                                break;
                            }
                        //Test Procedure
                        case "CFL_TestProtocolNo": //Test Protocol
                            {
                                // The test protocol header field takes the first selected code.
                                operation.U_TestProtocolNo = choseFromListEvent.SelectedObjects.GetValue(UDOFields.DORBEFEN_Operation.U_TestPrclCode, 0);

                                break;
                            }
                        default:
                            break;
                    }

                    // This pushes the edits of every branch except the resource-property one back
                    // to the form.
                    if (upadteUdo)
                    {
                        (operation as UIUDOBean).LoadToForm(frm);
                    }
                    // This also covers branches that do not set the mode themselves, so a record
                    // in OK mode becomes changed after any selection.
                    if (frm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        frm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (UDOException ex)
            {
                // Only UDOException is caught here and shown as an error; the finally block still
                // unfreezes the form.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                frm.Freeze(false);
            }
        }
    }
}
