/*
 * Handles item events on the routing form. Before the operation picker opens, it picks a single-
 * or multi-select choose-from-list for the operation code and name columns. For a resource line,
 * it either writes the chosen distribution-rule codes straight into that line or opens the
 * distribution-rule selection form. After a press, it controls whether the cycle-capacity cell can
 * be edited and forwards row-header clicks on the two grids. Each handler builds its own routing
 * document from the live form instead of keeping shared state.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;


namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    internal partial class RoutingEventHandler : ApplicationItemEvent
    {
        // ! HOOK_WARN:ON_PICKER_CLICKED_BEFORE
        [ExtremeLogWarning]
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Only the operation code and name columns get their lists switched; clicks on any
            // other column leave the matrix untouched.
            if (itemEvent.ColUID == "oprCodCol" ||
                itemEvent.ColUID == "oprNamCol")
            {
                // A new routing document is filled from the form on screen, so Operations.Count
                // matches the rows the user currently sees.
                var routingUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                (routingUdo as UIUDOBean).LoadFromForm(form);

                Matrix mtx = form.Items.Item("rtgOprMtx").Specific as Matrix;
                Column opCodeCol = mtx.Columns.Item("oprCodCol");
                Column opNameCol = mtx.Columns.Item("oprNamCol");
                // Matrix rows count from 1. With 3 operations, a click on row 3 attaches the
                // multi-select lists, and rows 1 and 2 get the single-select lists.
                if (itemEvent.Row == routingUdo.Operations.Count)
                {
                    opCodeCol.ChooseFromListUID = "CFL_OPR_CODE_MULTI";
                    opNameCol.ChooseFromListUID = "CFL_OPR_NAME_MULTI";
                }
                else
                {
                    opCodeCol.ChooseFromListUID = "CFL_OPR_CODE";
                    opNameCol.ChooseFromListUID = "CFL_OPR_NAME";
                }
                // Both branches use the same aliases, so whichever list is attached matches on
                // U_OprCode and U_OprName.
                opCodeCol.ChooseFromListAlias = "U_OprCode";
                opNameCol.ChooseFromListAlias = "U_OprName";
            }
        }

        /// <summary>
        /// Direct filling is tried first, only when codes were found and the event came from
        /// rtgOprRsc. The picker form opens when no codes were found or the direct write reports
        /// failure. The picker is then primed with the base form, the row and the resource line's
        /// five current codes.
        /// </summary>
        void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, Form form, ref PItemEvent itemEvent)
        {
            Form MainForm = application.Forms.Item(ParentForm);
            var IsInserted = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);
            var successfullyFilled = false;

            if (!string.IsNullOrEmpty(IsInserted) && itemEvent.ItemUID.Equals("rtgOprRsc"))
            {
                successfullyFilled = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.Routing, "rtgOprRsc", itemEvent.Row, MainForm, IsInserted);
            }
            //open value picker if !!!any!!! element in array is empty or writing in udo / display againg in matrix failed (due to unprocessable reasons)
            if (string.IsNullOrEmpty(IsInserted) || !successfullyFilled)
            {
                // The next line takes the active form as the one just loaded, so nothing may open
                // another form in between.
                FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm(null);

                var NewForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    Form formUniqueID = ConnectionHolder.Application.Forms.Item(ParentForm);
                    NewForm.Freeze(true);
                    NewForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = form.UniqueID;
                    // This first value is the raw event row. It is replaced further down by the
                    // position derived from the document line.
                    NewForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();

                    var IsInsertedArrayList = new List<string>();

                    #region UDO Implementation

                    IRouting routingUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing);

                    DataTable dataTable = formUniqueID.DataSources.DataTables.Item("OprRscDT");
                    DBDataSource dbDataSource = formUniqueID.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                    List<String> list = new List<String>() { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
                    // The grid's data table is copied into the @DORBEFEN_RTG3 data source with the
                    // listed columns before the document is loaded. Without this, the document
                    // would not see the resource lines as they currently stand in the grid.
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable, dbDataSource, list, string.Empty);

                    (routingUdo as UIUDOBean).LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));

                    var grid = formUniqueID.Items.Item("rtgRscGrd").Specific as Grid;

                    //got row from LinesID
                    int formline = grid.DataTable.GetValue("U_LineNum", grid.GetDataTableRowIndex(row));
                    var routingOperationResourceId = routingUdo.OperationResources.FirstOrDefault(p => p.U_LineNum == formline);
                    //identify row of that same line @Matrix
                    int dynamicRow = (routingOperationResourceId as ChildBeans).CurrentPos + 1;
                    NewForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = dynamicRow.ToString();

                    // The five codes are passed in fixed order, 1 to 5, so each one lands in its
                    // own slot of the picker.
                    IsInsertedArrayList.Add(routingOperationResourceId.U_OcrCode);
                    IsInsertedArrayList.Add(routingOperationResourceId.U_OcrCode2);
                    IsInsertedArrayList.Add(routingOperationResourceId.U_OcrCode3);
                    IsInsertedArrayList.Add(routingOperationResourceId.U_OcrCode4);
                    IsInsertedArrayList.Add(routingOperationResourceId.U_OcrCode5);

                    #endregion

                    // This tells the picker which kind of base object the chosen codes belong to.
                    NewForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.RoutingResource.ToString();
                    SelectDistributionRuleEventHandler.LoadDistributionRules(NewForm, IsInsertedArrayList.ToArray());
                }
                finally
                {
                    // Running in finally keeps the picker from staying frozen if loading throws.
                    // The event is also cancelled whether or not loading succeeds, but only on the
                    // picker path.
                    NewForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
        }

        // ! HOOK_SDF:ITEM_PRESSED
        [ExtremeLog]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A negative row skips the cell handling, so only real data rows toggle editability.
            if (itemEvent.ItemUID.Equals("rtgRscGrd") && itemEvent.ColUID.Equals("U_HasCycles") && itemEvent.Row >= 0)
            {
                var form = itemEvent.CurrentForm;
                var row = itemEvent.Row;
                var grid = form.Items.Item(itemEvent.ItemUID).Specific as Grid;
                var table = grid.DataTable;
                DataColumn dataColumnCheckBox = table.Columns.Item("U_HasCycles");
                DataColumn dataColumnCycle = table.Columns.Item("U_CycleCap");

                // The event row counts from 0 while CommonSetting rows count from 1, so data row 0
                // is set at cell row 1. The cycle-capacity cell becomes editable exactly when the
                // checkbox value counts as checked.
                grid.CommonSetting.SetCellEditable(
                    row + 1,
                    GetGridColumnNumber(
                        grid,
                        "U_CycleCap"
                    ),
                    CyclesChecked(
                        dataColumnCheckBox.Cells.Item(row)
                    )
                );
            }

            // Only row-header or row-number clicks on a listed grid with a non-negative row reach
            // the switch. Other items fall through without effect.
            if (gridUids.Contains(itemEvent.ItemUID))
                if (itemEvent.ColUID == "RowsHeader" || "rowNoCol" == itemEvent.ColUID)

                    if (itemEvent.Row >= 0)
                        switch (itemEvent.ItemUID)
                        {
                            case "rtgOprMtx":
                                OperationsRowChanged(ConnectionHolder.Application.Forms.Item(FormUID), itemEvent.Row);
                                break;

                            case "rtgRscGrd":
                                // The resource grid passes true as an extra flag, which the
                                // operations matrix call does not take.
                                ResourcesRowChanged(ConnectionHolder.Application.Forms.Item(FormUID), itemEvent.Row, true);
                                break;
                        }
        }


        // ! HOOK_SDF:GOT_FOCUS_AFTER
        [ExtremeLog]
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
