/*
 * Handles combo selections on the order recommendation form. When column "8" of matrix "3"
 * changes, it updates that row's from-warehouse, writes the matrix to the "OrdRecDT" data table,
 * recalculates unit prices for production and purchase documents, and reloads the grid. When an
 * entry is chosen in the "yca" button combo, it reads the orders from the same table, keeps the
 * matching manufacturing orders, resets the combo, and opens the scheduling board. COM objects
 * taken from the form are released by hand once they are used.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.Tools.Validators;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Translations;
using Item = SAPbouiCOM.Item;
using Matrix = SAPbouiCOM.Matrix;
using ButtonCombo = SAPbouiCOM.ButtonCombo;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{

    [EnableEvent("DORBEFEN_OrdRec")]
    partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Clears and refills the copy-to combo with its caption and the two entries. It runs after
        /// each selection because reading the selected value must happen before the entries are
        /// removed.
        /// </summary>
        private void ReloadCopyToButton(ButtonCombo btn)
        {

            // Always removes index 0, because each removal shifts the remaining entries down. On
            // an empty list the loop does not run.
            while (btn.ValidValues.Count != 0)
            {
                btn.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }

            btn.Caption = Translation.GetTranslatedMessage("DORBEFEN_OrderRecYCA");

            // The keys "MOR" and "SMOR" must match the switch cases in OnComboSelectAfter; a key
            // with no case gives an empty selection.
            btn.ValidValues.Add("MOR", Translation.GetTranslatedMessage("DORBEFEN_orderRecAllMors"));
            btn.ValidValues.Add("SMOR", Translation.GetTranslatedMessage("DORBEFEN_orderRecSelectedMors"));
        }

        public OrderRecommendationEventHandler()
        {
            guardIfAlreadyCheckingTheCell = true;
            this.InitializeFormResizeInfo();
        }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

            try
            {
                // The form stays frozen for all updates; the finally block always unfreezes it,
                // even when an exception is shown.
                oForm.Freeze(true);
                if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "8") // From Warehouse
                {
                    SetFromWarehouseColumn(oForm, itemEvent.Row);
                    DataSource ds = oForm.DataSources;
                    SAPbouiCOM.DataTables dataTables = ds.DataTables;
                    SAPbouiCOM.DataTable dtOrderRec = dataTables.Item("OrdRecDT");

                    Items items = oForm.Items;
                    Item item = items.Item("3");
                    Matrix mtx = item.Specific as Matrix;
                    try
                    {
                        // The flush must come first so the price setters read the grid's current
                        // values, including the warehouse just set. LoadFromDataSourceEx then
                        // shows the new prices.
                        mtx.FlushToDataSource();
                        // Matrix rows are 1-based and data table rows are 0-based, so matrix row 3
                        // maps to table row 2.
                        SetUnitPriceForProductionOrder(dtOrderRec, itemEvent.Row - 1);
                        SetUnitPriceForPurchaseDocuments(dtOrderRec, itemEvent.Row - 1);
                        mtx.LoadFromDataSourceEx(false);
                    }
                    finally
                    {
                        // These releases run even if a price setter throws; that exception still
                        // reaches the outer catch and is shown there.
                        Memory.ReleaseComObject(mtx);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(dtOrderRec);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(ds);
                    }

                }


                // The ItemChanged check skips selections that leave the value unchanged.
                if (itemEvent.ItemUID.Equals("yca") && itemEvent.ItemChanged)
                {
                    SAPbouiCOM.Form frmOrderRecCopyTo = itemEvent.CurrentForm;
                    ButtonCombo cbCopyTo = frmOrderRecCopyTo.Items.Item("yca").Specific;
                    var copyTo = cbCopyTo.Selected.Value.Trim();

                    SAPbouiCOM.DataSource dataSource = oForm.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
                    SAPbouiCOM.DataTable dtOrderRec = dataTables.Item("OrdRecDT");
                    SAPbouiCOM.Rows Rows = dtOrderRec.Rows;
                    // The orders are read into a list before the table's COM objects are released
                    // below, so the list no longer depends on them.
                    List<OrderData> orderDataList = OrderRecommendationDataTransferer.GetOrders(dtOrderRec);

                    // Throws on an empty or non-numeric series value; the catch below then
                    // shows it, so the scheduling board is not opened.
                    var clientSeries = Int32.Parse(userDataSources.Item("ManOrdSrs").Value.Trim());
                    Memory.ReleaseComObject(Rows);
                    Memory.ReleaseComObject(dtOrderRec);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                    List<OrderData> selectedOrderDataList = new List<OrderData>();

                    // "MOR" keeps every manufacturing order. "SMOR" keeps only manufacturing
                    // orders marked Create. Any other value leaves the list empty, and the board
                    // is still opened.
                    switch (copyTo.Trim())
                    {
                        case "MOR":
                            foreach (var orderData in orderDataList)
                                if (orderData.OrderType == OrderType.ManufacturingOrder)
                                    selectedOrderDataList.Add(orderData);
                            break;
                        case "SMOR":
                            foreach (var orderData in orderDataList)
                                if (orderData.OrderType == OrderType.ManufacturingOrder)
                                {
                                    if (orderData.Create)
                                        selectedOrderDataList.Add(orderData);
                                }
                            break;
                    }
                    ReloadCopyToButton(cbCopyTo);
                    var consolidationSettings = this.GetConsolidationSettings(oForm);
                    this.OpenSchedulingBoard(selectedOrderDataList, itemEvent.FormUID, consolidationSettings, clientSeries);
                }
            }
            catch (Exception e)
            {
                // Any exception from either branch shows as a short error in the status bar and is
                // not rethrown.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                oForm.Freeze(false);
                // The form is released only after it is unfrozen, because Freeze(false) still
                // needs the object.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }
    }
}
