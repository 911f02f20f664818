/*
 * Handles the routing form's event raised after a Choose From List selection, dispatching on the
 * CFL UID. The selection can land in the operations matrix, the operation property grid, the
 * resource grid, the resource property grid, or the dimension and project columns. Most cases read
 * key codes from the edited row, load an IRouting document from the form, change the matching
 * document lines, and write the document back to the form. In several cases the grid data table is
 * first copied into @DORBEFEN_RTG2, RTG3 or RTG4, so that LoadFromForm sees the latest grid edits.
 * Afterwards the grid is rebuilt from that DB data source. The form stays frozen while a case runs
 * and is unfrozen in finally.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Forms;
using PostSharp.Patterns.Diagnostics;
using System.Windows;
using System;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using System.Collections.Generic;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Routing;
using SAPbobsCOM;
using CylaLia.Core.ContextualMenu;
using CylaLia.Core.Documents;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core;
using System.Linq;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.DI.Attributes;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.HelperFunctions;
using CylaLia.ProcessForce.API.Application;
using CylaLia.ProcessForce.UI.HelperFunctions.Tools;
using RoutingDocument = CylaLia.ProcessForce.API.Documents.Routing.Routing;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    partial class RoutingEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Runs after the CFL window closes and reads the choice from SelectedObjects. Most cases
        /// use only row 0. The operation, operation property, resource and resource property cases
        /// walk every selected row to support multi-select.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;

            // A null SelectedObjects means nothing was picked, so the handler leaves before the
            // form is frozen and before the try block is entered.
            if (oCFLEvento.SelectedObjects == null)
                return;

            Form oForm = itemEvent.CurrentForm;


            try
            {
                bool isChanged = false;
                // Freezing stops the form repainting during the many data source writes. The
                // finally block unfreezes it even when a case throws.
                oForm.Freeze(true);
                // The document is created from the factory with an empty key and is filled per
                // case by LoadFromForm. The machine, dimension and project cases write straight
                // into grid data tables and never use it.
                IRouting routing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                int lineNumForInsert, lineNumForInsert3, currentRtgOprCode, rtgOprCode, rtgOprRsc, _rtgOprCode, _rtgOprRscCode;
                string prpCode, currRscCode, _prpcode;
                String cflUID = oCFLEvento.ChooseFromListUID;


                switch (cflUID)
                {

                    #region  CFL_OPR_RSC_PRP_WRD_CODE

                    // Sets the word code on a resource property line. The row's U_LineNum in
                    // OprRPrDT is matched against U_LineID of a document line, and only the first
                    // selected word is used. The code goes into both the document line and the
                    // data table. The name goes only into the data table's WordName column.
                    case "CFL_OPR_RSC_PRP_WRD_CODE":
                        {

                            SAPbouiCOM.Grid grid = oForm.Items.Item("rtgRPrGrd").Specific;

                            DataTable dt = grid.DataTable;

                            int oprCodeValue = dt.GetValue("U_RtgOprCode", grid.GetDataTableRowIndex(oCFLEvento.Row));
                            int oprRscCodeValue = dt.GetValue("U_RtgOprRscCode", grid.GetDataTableRowIndex(oCFLEvento.Row));
                            string prpCodeValue = dt.GetValue("U_PrpCode", grid.GetDataTableRowIndex(oCFLEvento.Row));

                            routing.LoadFromForm(oForm);

                            var selectedWords = oCFLEvento.SelectedObjects;
                            itemEvent.CurrentForm.Freeze(true);
                            itemEvent.CurrentForm.Freeze(false);

                            string wordCode = selectedWords.GetValue("U_WordCode", 0).ToString();
                            string wordName = selectedWords.GetValue("U_WordName", 0).ToString();

                            var valuesFromDocDT = oForm.DataSources.DataTables.Item("OprRPrDT");

                            // U_LineNum is read at the CFL row as given. The key codes above, by
                            // contrast, go through GetDataTableRowIndex.
                            lineNumForInsert = valuesFromDocDT.GetValue("U_LineNum", oCFLEvento.Row);

                            var operationResourcePropertyToChange = routing.OperationResourceProperties.FirstOrDefault(l => l.U_LineID == lineNumForInsert);

                            // When no document line has that line ID, the document is left
                            // unchanged and only the data table receives the code.
                            if (operationResourcePropertyToChange != null)
                                operationResourcePropertyToChange.U_WordCode = wordCode;

                            valuesFromDocDT.SetValue("U_WordCode", oCFLEvento.Row, wordCode);
                            valuesFromDocDT.SetValue("WordName", oCFLEvento.Row, wordName);

                            ((RoutingDocument)routing).LoadToFormVithoutComboboxes(oForm);

                            // Outside add mode the helper is called so the form shows an unsaved
                            // change. In add mode the form is left as it is.
                            if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                SetUpdateFormModeHelper(oForm);
                            break;
                        }
                    #endregion

                    #region  CFL_OPR_PRP_WRD_CODE
                    // Same flow as the resource property word code, but on the operation property
                    // grid rtgOPrGrd, the data table OprPrpDT and the OperationProperties lines.
                    case "CFL_OPR_PRP_WRD_CODE":
                        {

                            SAPbouiCOM.Grid gridPr = oForm.Items.Item("rtgOPrGrd").Specific;

                            DataTable dtPr = gridPr.DataTable;

                            int oprCodeValue = dtPr.GetValue("U_RtgOprCode", gridPr.GetDataTableRowIndex(oCFLEvento.Row));
                            string prpCodeValue = dtPr.GetValue("U_PrpCode", gridPr.GetDataTableRowIndex(oCFLEvento.Row));


                            routing.LoadFromForm(oForm);

                            var valuesFromDocDT2 = oCFLEvento.SelectedObjects;
                            itemEvent.CurrentForm.Freeze(true);
                            itemEvent.CurrentForm.Freeze(false);

                            string wordCode = valuesFromDocDT2.GetValue("U_WordCode", 0).ToString();
                            string wordName = valuesFromDocDT2.GetValue("U_WordName", 0).ToString();



                            var oGridPrpDataTable = oForm.DataSources.DataTables.Item("OprPrpDT");
                            lineNumForInsert3 = oGridPrpDataTable.GetValue("U_LineNum", oCFLEvento.Row);
                            var operationPropertyToChange = routing.OperationProperties.FirstOrDefault(l => l.U_LineID == lineNumForInsert3);



                            if (operationPropertyToChange != null)
                                operationPropertyToChange.U_WordCode = wordCode;

                            oGridPrpDataTable.SetValue("U_WordCode", oCFLEvento.Row, wordCode);
                            oGridPrpDataTable.SetValue("WordName", oCFLEvento.Row, wordName);

                            ((RoutingDocument)routing).LoadToFormVithoutComboboxes(oForm);

                            if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                SetUpdateFormModeHelper(oForm);
                            break;
                        }
                    #endregion

                    #region  CFL_OPR_RSC_MACH
                    // Copies the first selected resource's U_RscCode into U_MachineCode of the
                    // resource data table at the CFL row, without going through the routing
                    // document.
                    case "CFL_OPR_RSC_MACH":
                        {
                            var gridOprResource = oForm.DataSources.DataTables.Item("OprRscDT");
                            gridOprResource.SetValue("U_MachineCode", oCFLEvento.Row, oCFLEvento.SelectedObjects.GetValue("U_RscCode", 0));
                            break;
                        }
                    #endregion

                    #region OPERATION CODE AND NAME

                    // All four UIDs come from the operations matrix named by itemEvent.ItemUID.
                    // Matrix rows are 1-based, hence itemEvent.Row - 1 when indexing
                    // @DORBEFEN_RTG1 and the document's operation lines.
                    case "CFL_OPR_CODE":
                    case "CFL_OPR_NAME":
                    case "CFL_OPR_CODE_MULTI":
                    case "CFL_OPR_NAME_MULTI":

                        {
                            SAPbouiCOM.Matrix grid = oForm.Items.Item(itemEvent.ItemUID).Specific;

                            // When the edited row is the selected operation, the property grid is
                            // flushed into @DORBEFEN_RTG2 before it is cleared. This keeps unsaved
                            // property edits from being lost when the operation changes.
                            if (grid.IsRowSelected(itemEvent.Row))
                            {
                                var listso = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                                oForm.DataSources.DataTables.Item("OprPrpDT").CopyDataTableToDBDataSource(oForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2"), listso, "");
                                oForm.DataSources.DataTables.Item("OprPrpDT").Rows.Clear();
                            }

                            // The operation code stored on the edited line before the new
                            // selection overwrites it.
                            string selectedRtgOprCode = oForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG1").GetValue("U_RtgOprCode", itemEvent.Row - 1);

                            // OprCdCbxDS holds the operation code the resource grids are tied to.
                            // Both values are trimmed before they are compared.
                            var operationCodeValue = oForm.DataSources.UserDataSources.Item("OprCdCbxDS").Value.Trim();

                            // If the edited operation is the one whose resources are on display,
                            // the resource property grid is flushed to @DORBEFEN_RTG4. Then that grid
                            // and the resource grid are emptied, because they belong to the old
                            // operation code.
                            if (operationCodeValue == selectedRtgOprCode.Trim())
                            {
                                var DataTableGrid = oForm.DataSources.DataTables.Item("OprRPrDT");
                                var resourcePropertyDBDataSource = oForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                                var resourcePropertyColumns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                                DataTableGrid.CopyDataTableToDBDataSource(resourcePropertyDBDataSource, resourcePropertyColumns, "");
                                DataTableGrid.Rows.Clear();
                                oForm.DataSources.DataTables.Item("OprRscDT").Rows.Clear();
                            }

                            var cflData = oCFLEvento.SelectedObjects;

                            routing.LoadFromForm(oForm);
                            // The first selected operation replaces the code on the edited line,
                            // and each further one adds a line through Add. For example, choosing
                            // three operations on matrix row 2 rewrites line index 1 and adds two
                            // lines.
                            for (int i = 0; i < cflData.Rows.Count; i++)
                            {
                                if (i == 0)
                                {
                                    routing.Operations.SetCurrentLine(oCFLEvento.Row - 1);
                                }
                                else
                                {
                                    routing.Operations.Add();
                                }

                                var operationCode = cflData.GetValue("U_OprCode", i);
                                // Clearing first means the assignment always starts from an empty
                                // code, even when the chosen operation equals the one already on
                                // the line.
                                routing.Operations.U_OprCode = string.Empty;
                                routing.Operations.U_OprCode = operationCode;
                            }

                            // LoadToForm writes the whole document, added lines included, back
                            // into the form's data sources.
                            routing.LoadToForm(oForm);
                            if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                SetUpdateFormModeHelper(oForm);

                        }

                        break;
                    #endregion

                    #region  CFL_PROTOCOL_NO
                    // Stores the first selected U_TestPrclCode as the test protocol of the
                    // operation line at matrix row minus one.
                    case "CFL_PROTOCOL_NO":
                        {
                            routing.LoadFromForm(oForm);
                            routing.Operations.SetCurrentLine(oCFLEvento.Row - 1);
                            routing.Operations.U_TestProtocolNo = oCFLEvento.SelectedObjects.GetValue("U_TestPrclCode", 0);
                            routing.LoadToForm(oForm);

                            if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                SetUpdateFormModeHelper(oForm);

                            break;
                        }
                    #endregion

                    #region  CFL_OPR_PRP_CODE
                    // Replaces or adds operation properties for the operation of the edited grid
                    // row. That row's operation and property codes identify the document line to
                    // change.
                    case "CFL_OPR_PRP_CODE":

                    case "CFL_OPR_PRP_NAME":
                        {
                            var DataTableGridTable = oForm.DataSources.DataTables.Item("OprPrpDT");

                            SAPbouiCOM.Grid grid = oForm.Items.Item("rtgOPrGrd").Specific;

                            var docOprPrpDBDataSource = oForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");


                            // GetDataTableRowIndex maps the visible grid row to its data table
                            // row, so the codes come from the row the user actually edited.
                            currentRtgOprCode = DataTableGridTable.GetValue("U_RtgOprCode", grid.GetDataTableRowIndex(itemEvent.Row));
                            prpCode = DataTableGridTable.GetValue("U_PrpCode", grid.GetDataTableRowIndex(itemEvent.Row));

                            var listTableToDBDataSource = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                            // Grid edits are copied into @DORBEFEN_RTG2 first, so the document loaded
                            // from the form sees them.
                            DataTableGridTable.CopyDataTableToDBDataSource(docOprPrpDBDataSource, listTableToDBDataSource, "");
                            isChanged = false;

                            // Extra selections are added only when the CFL was opened on the last
                            // data table row. Example: with 4 rows and the CFL on row 3, 4 - 1 ==
                            // 3 sets isChanged; on row 1 only the first selection is applied.
                            if (DataTableGridTable.Rows.Count - 1 == oCFLEvento.Row)
                            {
                                isChanged = true;
                            }

                            routing.LoadFromForm(oForm);

                            for (int i = 0; i < oCFLEvento.SelectedObjects.Rows.Count; i++)
                            {
                                // Only the first selection edits an existing line, and its
                                // property code is replaced in place.
                                if (i == 0)
                                {
                                    // First throws if no line matches. The row read above must
                                    // therefore already exist in @DORBEFEN_RTG2 with the same
                                    // operation and property codes.
                                    var blockToCopy = routing.OperationProperties.First(l => l.U_RtgOprCode == currentRtgOprCode & l.U_PrpCode == prpCode);

                                    blockToCopy.U_PrpCode = oCFLEvento.SelectedObjects.GetValue("U_OprPrpCode", 0);
                                }
                                else if (i > 0 & isChanged)
                                {
                                    routing.OperationProperties.Add();
                                    routing.OperationProperties.U_RtgOprCode = currentRtgOprCode;
                                    routing.OperationProperties.U_PrpCode = oCFLEvento.SelectedObjects.GetValue("U_OprPrpCode", i);
                                }

                            }
                            routing.LoadToForm(oForm);
                            // The grid is cleared and rebuilt from @DORBEFEN_RTG2 with the edited
                            // operation code as the only parameter. Property and word names are
                            // then filled in.
                            Dictionary<string, string> pars = new Dictionary<string, string>();
                            pars.Add("U_RtgOprCode", currentRtgOprCode.ToString());


                            DataTableGridTable.Rows.Clear();

                            DataTableGridTable.CopyDbDataSourceToDataTable(docOprPrpDBDataSource, pars, null);

                            FillOperationPrpNames(DataTableGridTable);
                            FillWordCodesNames(DataTableGridTable);

                            break;
                        }
                    #endregion




                    #region  CFL_OPR_RSC_CODE
                    // Changes the resource of a resource grid row, or adds resources when several
                    // are chosen on the last row. If the edited row is selected, the resource
                    // property grid is emptied first.
                    case "CFL_OPR_RSC_CODE":

                    case "CFL_OPR_RSC_NAME":
                        {
                            var Row = itemEvent.Row;
                            SAPbouiCOM.Grid grid = oForm.Items.Item("rtgRscGrd").Specific;

                            var Data = grid.DataTable;

                            if (grid.Rows.IsSelected(oCFLEvento.Row))
                            {
                                oForm.DataSources.DataTables.Item("OprRPrDT").Rows.Clear();
                            }
                            rtgOprCode = Data.GetValue("U_RtgOprCode", grid.GetDataTableRowIndex(oCFLEvento.Row));
                            rtgOprRsc = Data.GetValue("U_RtgOprRscCode", grid.GetDataTableRowIndex(oCFLEvento.Row));
                            currRscCode = Data.GetValue("U_RscCode", grid.GetDataTableRowIndex(oCFLEvento.Row));
                            var docDBDataSource3OperationProperty = oForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");

                            var cols = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };

                            // Resource grid rows are pushed into @DORBEFEN_RTG3, so LoadFromForm
                            // sees the current edits and the matching line below can be found.
                            Data.CopyDataTableToDBDataSource(docDBDataSource3OperationProperty, cols, "");

                            isChanged = false;
                            // Same last-row rule as the property cases, written as Count == Row +
                            // 1.
                            if (Data.Rows.Count == oCFLEvento.Row + 1)
                            {
                                isChanged = true;
                            }

                            routing.LoadFromForm(oForm);



                            try
                            {
                                for (int i = 0; i < oCFLEvento.SelectedObjects.Rows.Count; i++)
                                {
                                    if (i == 0)
                                    {
                                        // Lines are matched by operation code and resource line
                                        // code. When none match, the line at itemEvent.Row is
                                        // filled instead.
                                        var blockToCopyResource = routing.OperationResources.Where(l => l.U_RtgOprCode == rtgOprCode && l.U_RtgOprRscCode == rtgOprRsc).ToArray();

                                        if (blockToCopyResource.Count() > 0)
                                        {
                                            var selectedResource = oCFLEvento.SelectedObjects.GetValue("U_RscCode", i);
                                            // When the same resource is picked again, the code is
                                            // cleared first, so the assignment starts from an
                                            // empty value.
                                            if (currRscCode == selectedResource)
                                                blockToCopyResource.First().U_RscCode = string.Empty;

                                            blockToCopyResource.First().U_RscCode = selectedResource;

                                            // When a resource defines an issue method, it becomes
                                            // the line's issue type (the line holds the database
                                            // value). A resource with no issue method keeps the
                                            // old issue type.
                                            var issueMethod = Technology.GetIssueMethod("", selectedResource);
                                            if (!string.IsNullOrEmpty(issueMethod))
                                            {
                                                blockToCopyResource.First().U_IssueType = issueMethod;
                                            }
                                        }
                                        else
                                        {
                                            // itemEvent.Row is used as given here, without the
                                            // minus one applied to matrix rows.
                                            routing.OperationResources.SetCurrentLine(itemEvent.Row);
                                            routing.OperationResources.U_RtgOprCode = rtgOprCode;
                                            routing.OperationResources.U_RtgOprRscCode = rtgOprRsc;
                                            routing.OperationResources.U_RscCode = oCFLEvento.SelectedObjects.GetValue("U_RscCode", i);
                                        }
                                    }

                                    else if (i > 0 & isChanged)
                                    {
                                        routing.OperationResources.Add();
                                        routing.OperationResources.U_RtgOprCode = rtgOprCode;
                                        routing.OperationResources.U_RtgOprRscCode = rtgOprRsc;
                                        routing.OperationResources.U_RscCode = oCFLEvento.SelectedObjects.GetValue("U_RscCode", i);
                                    }

                                }


                                ((RoutingDocument)routing).LoadToFormVithoutComboboxes(oForm);

                            }
                            catch (Exception ex)
                            {
                                // Errors raised while changing the document are shown as a short
                                // warning on the status bar. The grid is still rebuilt from the
                                // data source below.
                                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                            }

                            Dictionary<string, string> pars = new Dictionary<string, string>();
                            pars.Add("U_RtgOprCode", rtgOprCode.ToString());
                            Data.Rows.Clear();
                            // Rebuilds the resource grid from @DORBEFEN_RTG3 with the operation
                            // code as the only parameter, then fills in resource names.
                            Data.CopyDbDataSourceToDataTable(docDBDataSource3OperationProperty, pars, null);

                            FillResourceNames(Data);
                            var comonSett = grid.CommonSetting;
                            var coluumnNumber = GetGridColumnNumber(grid, "U_CycleCap");

                            // From the edited row on, the U_CycleCap cell is locked for resources
                            // whose U_HasCycles is N, with data table row i setting the cell at
                            // row i + 1. Example: Row 0 in a grid of 3 rows checks data rows 0 and
                            // 1 and sets cells in rows 1 and 2.
                            for (int i = Row; i < grid.Rows.Count - 1; i++)
                            {
                                if (Data.GetValue("U_HasCycles", i).Equals("N"))
                                {
                                    comonSett.SetCellEditable(i + 1, coluumnNumber, false);

                                }
                            }

                            // Machine code editability is set again after the rebuild, because the
                            // grid rows were cleared and reloaded.
                            SetMachineCodeEditable(oForm.Items.Item("rtgRscGrd").Specific);
                            break;

                        }
                    #endregion


                    #region  CFL_OPR_RSC_PRP_NAME
                    // Same flow as the operation property case, but keyed by operation, resource
                    // line and property code against OperationResourceProperties. The reload comes
                    // from @DORBEFEN_RTG4.
                    case "CFL_OPR_RSC_PRP_CODE":

                    case "CFL_OPR_RSC_PRP_NAME":
                        {
                            SAPbouiCOM.Grid gridPr = oForm.Items.Item("rtgRPrGrd").Specific;
                            var dataTablePr = gridPr.DataTable;

                            _rtgOprCode = dataTablePr.GetValue("U_RtgOprCode", gridPr.GetDataTableRowIndex(oCFLEvento.Row));
                            _rtgOprRscCode = dataTablePr.GetValue("U_RtgOprRscCode", gridPr.GetDataTableRowIndex(oCFLEvento.Row));
                            _prpcode = dataTablePr.GetValue("U_PrpCode", gridPr.GetDataTableRowIndex(oCFLEvento.Row));

                            isChanged = false;
                            if (dataTablePr.Rows.Count - 1 == oCFLEvento.Row)
                            {
                                isChanged = true;
                            }

                            routing.LoadFromForm(oForm);






                            for (int i = 0; i < oCFLEvento.SelectedObjects.Rows.Count; i++)
                            {
                                if (i == 0)
                                {
                                    // First throws when no line carries all three codes. The outer
                                    // try has no catch, so the exception leaves the handler after
                                    // finally unfreezes the form.
                                    var blockToCopyResourceProp = routing.OperationResourceProperties.First(l => l.U_RtgOprCode == _rtgOprCode && l.U_RtgOprRscCode == _rtgOprRscCode && l.U_PrpCode == _prpcode);

                                    blockToCopyResourceProp.U_PrpCode = oCFLEvento.SelectedObjects.GetValue("U_RscPrpCode", 0);
                                }

                                else if (i > 0 & isChanged)
                                {

                                    routing.OperationResourceProperties.Add();

                                    routing.OperationResourceProperties.U_RtgOprCode = _rtgOprCode;
                                    routing.OperationResourceProperties.U_RtgOprRscCode = _rtgOprRscCode;
                                    routing.OperationResourceProperties.U_PrpCode = oCFLEvento.SelectedObjects.GetValue("U_RscPrpCode", i);
                                }

                            }

                            ((RoutingDocument)routing).LoadToFormVithoutComboboxes(oForm);

                            // Both the operation code and the resource line code are passed as
                            // parameters to the reload.
                            Dictionary<string, string> parspr = new Dictionary<string, string>();
                            parspr.Add("U_RtgOprCode", _rtgOprCode.ToString());
                            parspr.Add("U_RtgOprRscCode", _rtgOprRscCode.ToString());
                            dataTablePr.Rows.Clear();
                            dataTablePr.CopyDbDataSourceToDataTable(oForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4"), parspr, null);

                            FillResourcePrpNames(dataTablePr);
                            FillWordCodesNames(dataTablePr);
                            break;

                        }
                    #endregion




                    #region  CFL_OPR_OVR_CODE

                    // Sets the first selected U_OprCode as the overlay operation of the matrix
                    // line at Row minus one.
                    case "CFL_OPR_OVR_CODE":
                        {
                            string OprOverlayCode = oCFLEvento.SelectedObjects.GetValue("U_OprCode", 0);
                            routing.LoadFromForm(oForm);
                            routing.Operations.SetCurrentLine(oCFLEvento.Row - 1);
                            routing.Operations.U_OprOverlayCode = OprOverlayCode;
                            routing.LoadToForm(oForm);

                            if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                SetUpdateFormModeHelper(oForm);

                            break;
                        }
                    #endregion

                    #region Dim
                    // The five dimension CFLs share one path. getOcrFieldName turns the CFL UID
                    // into the column name, and the chosen OcrCode is written into the mapped data
                    // table row.
                    case "CFL_Dim1":
                    case "CFL_Dim2":
                    case "CFL_Dim3":
                    case "CFL_Dim4":
                    case "CFL_Dim5":


                        SAPbouiCOM.Grid grdOp = oForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Grid;

                        int row = grdOp.GetDataTableRowIndex(itemEvent.Row);

                        grdOp.DataTable.SetValue(getOcrFieldName(oCFLEvento.ChooseFromListUID), row, oCFLEvento.SelectedObjects.GetValue("OcrCode", 0));
                        break;

                    #endregion

                    // Writes the first selected PrjCode into U_Project of the edited grid row,
                    // mapped through GetDataTableRowIndex.
                    case "CFL_Project":
                        var grid2 = oForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Grid;

                        int row2 = grid2.GetDataTableRowIndex(itemEvent.Row);

                        grid2.DataTable.SetValue("U_Project", row2, oCFLEvento.SelectedObjects.GetValue("PrjCode", 0));
                        break;



                }

                // Runs after every case and for any CFL UID no case matches. This means the
                // machine, dimension and project edits also put a form outside add mode into
                // update mode.
                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                    SetUpdateFormModeHelper(oForm);
            }
            finally
            {
                // Unfreezes on every exit from the try block, including exceptions thrown by the
                // cases.
                oForm.Freeze(false);
            }
        }
    }
}
