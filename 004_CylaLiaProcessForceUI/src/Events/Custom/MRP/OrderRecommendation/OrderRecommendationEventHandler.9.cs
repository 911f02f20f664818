/*
 * Handles the choose-from-list "after" event on the order recommendation form. It reads the first
 * selected row of the chooser, writes the values into the matching row of the form's "OrdRecDT"
 * data table, and then has the price or unit-of-measure helpers of this partial class work on that
 * same table row. Each branch is picked by the chooser's UID and follows the same order: flush the
 * matrix, set the columns, call the helpers, reload the matrix, set update mode, then return. A
 * chooser UID that matches no branch leaves the table unchanged after the flush.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models.Database.ProductionOrder;
using CylaLia.ProcessForce.Models.MRP.OrderRecommendation;
using CylaLia.Core.Common;
using CylaLia.Core.Connection;
using CylaLia.Core.Forms;
using CylaLia.Core.Translations;
using CylaLia.Core.UDForms;
using CylaLia.ProcessForce.API.UDF;
using CylaLia.ProcessForce.Models.Database.ItemMaster;
using CylaLia.ProcessForce.Models.Database.Partners;
using CylaLia.ProcessForce.API.Constants;
using CylaLia.ProcessForce.Common.Extensions.StringExtensions;
using SAPbouiCOM;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent("DORBEFEN_OrdRec")]
    partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The matrix row that raised the event is mapped to a data table row, and every branch
        /// writes only that row.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            IChooseFromListEvent cFLEvent = itemEvent.CFL_Event;
            DataTable dataObject = cFLEvent.SelectedObjects;
            // When no selection comes back, nothing is done, not even the flush.
            if (dataObject != null)
            {
               
                Form form = itemEvent.CurrentForm;
                SAPbouiCOM.DataTable dataTable = form.DataSources.DataTables.Item("OrdRecDT");

                Matrix mtx = form.Items.Item("3").Specific as Matrix;
                // The flush copies the user's pending matrix edits into the table first, so the
                // reload at the end of a branch does not overwrite them.
                mtx.FlushToDataSource();

                if (cFLEvent.ChooseFromListUID == "4")
                {
                    // Only the first selected row (index 0) is read, even if several objects were
                    // picked.
                    string itemCode = dataObject.GetValue("U_ItemCode", 0).ToString();
                    string revisionCode = dataObject.GetValue("U_Revision", 0).ToString();
                    string revisionName = GetRevisionName(itemCode, revisionCode);
                    // itemEvent.Row is 1-based, while the data table is 0-based. For example,
                    // matrix row 3 writes table row 2.
                    dataTable.SetValue("RevCodeCol", (itemEvent.Row - 1), revisionCode);
                    dataTable.SetValue("RevNameCol", (itemEvent.Row - 1), revisionName);
                    // The price helpers run only after the revision columns are written, and they
                    // get the same table and row index.
                    SetUnitPriceForProductionOrder(dataTable, itemEvent.Row - 1);
                    SetUnitPriceForPurchaseDocuments(dataTable, itemEvent.Row - 1);
                    mtx.LoadFromDataSource();
                    // Setting update mode marks the form as changed after the programmatic edits.
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                    return;
                }
                else if (cFLEvent.ChooseFromListUID == "3")
                {
                    string defBomItemCode = dataObject.GetValue("ItemCode", 0).ToString();
                    string defBomItemName = dataObject.GetValue("ItemName", 0).ToString();

                    // The default revision is looked up with an empty first argument and the
                    // selected item code. Its code and description fill the revision columns in
                    // place of any earlier choice.
                    var defRevision = ItemDetails.GetDefaultRevision("", defBomItemCode);
                    string defRevCode = defRevision.Code;
                    string defRevDescription = defRevision.Description;

                    dataTable.SetValue("7", (itemEvent.Row - 1), defBomItemCode);
                    dataTable.SetValue("6", (itemEvent.Row - 1), defBomItemName);

                    dataTable.SetValue("RevCodeCol", (itemEvent.Row - 1), defRevCode);
                    dataTable.SetValue("RevNameCol", (itemEvent.Row - 1), defRevDescription);
                    // The unit group is taken from the chooser's UgpEntry and stored as text.
                    dataTable.SetValue("DefUnitGrp", itemEvent.Row - 1, dataObject.GetValue("UgpEntry", 0).ToString());

                    SetUnitPriceForProductionOrder(dataTable, itemEvent.Row - 1);
                    SetUnitPriceForPurchaseDocuments(dataTable, itemEvent.Row - 1);
                    mtx.LoadFromDataSource();
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                    return;
                }
                else if (cFLEvent.ChooseFromListUID == "CFL_ItemCodes")
                {
                    var itemCode = dataObject.GetValue("ItemCode", 0).ToString();
                    var itemName = dataObject.GetValue("ItemName", 0).ToString();
                    var ugpEntry = dataObject.GetValue("UgpEntry", 0).ToString();
                    var sUomEntry = dataObject.GetValue("InvntryUom", 0).ToString();
                    // NumInBuy is unboxed to double. This cast assumes the data table returns a
                    // double for that column.
                    double numInBuy = (double)dataObject.GetValue("NumInBuy", 0);
                    // The existing BaseUomQty of the row is divided by NumInBuy. For example, 12 /
                    // 6 gives 2, which is written to column "5". Because this is double division,
                    // a NumInBuy of 0 gives infinity, or NaN when BaseUomQty is also 0, and does
                    // not throw.
                    double unitPrice = (double)dataTable.GetValue("BaseUomQty", itemEvent.Row - 1) / numInBuy;

                    var defRevision = ItemDetails.GetDefaultRevision("", itemCode);
                    string defRevCode = defRevision.Code;
                    string defRevDescription = defRevision.Description;

                    dataTable.SetValue("7", (itemEvent.Row - 1), itemCode);
                    dataTable.SetValue("6", (itemEvent.Row - 1), itemName);

                    dataTable.SetValue("RevCodeCol", (itemEvent.Row - 1), defRevCode);
                    dataTable.SetValue("RevNameCol", (itemEvent.Row - 1), defRevDescription);

                    dataTable.SetValue("DefUnitGrp", itemEvent.Row - 1, ugpEntry);
                    dataTable.SetValue("1470002016", itemEvent.Row - 1, sUomEntry);
                    dataTable.SetValue("18", itemEvent.Row - 1, numInBuy);
                    dataTable.SetValue("5", itemEvent.Row - 1, unitPrice);

                    // The unit of measure is updated after the UoM entry, NumInBuy and computed
                    // value are in the row, so it sees the whole new item data.
                    UpdateUnitOfMeasure(dataTable, itemEvent.Row - 1);
                    // This branch and the unit-of-measure branch reload with
                    // LoadFromDataSourceEx(false), while the other branches use
                    // LoadFromDataSource.
                    mtx.LoadFromDataSourceEx(false);

                    var rowPos = itemEvent.Row - 1;
                    // A static EnableDisableCells on the handler with the same name in the SAP
                    // namespace gets the 0-based row position. It is called after the reload, so
                    // it acts on the refreshed matrix.
                    CylaLia.ProcessForce.UI.Events.SAP.MRP.OrderRecommendation.OrderRecommendationEventHandler.EnableDisableCells(form, rowPos);
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                    return;
                }
                else if (cFLEvent.ChooseFromListUID == "CFL_BlanketAgreement")
                {
                    string blanketAgreementNoVal = dataObject.GetValue("Number", 0).ToString();
                    // For a blanket agreement, only the production-order price is recalculated.
                    // Purchase-document prices are left as they were.
                    dataTable.SetValue("1980002022", itemEvent.Row - 1, blanketAgreementNoVal);
                    SetUnitPriceForProductionOrder(dataTable, itemEvent.Row - 1);
                    mtx.LoadFromDataSource();
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                    return;
                }
                else if (cFLEvent.ChooseFromListUID == "1")
                {
                    string cardCode = dataObject.GetValue("CardCode", 0).ToString();
                    string cardName = dataObject.GetValue("CardName", 0).ToString();
                    dataTable.SetValue("12", itemEvent.Row - 1, cardCode);
                    dataTable.SetValue("11", itemEvent.Row - 1, cardName);
                    // The business partner code and name are written whatever the answer. Prices
                    // are recalculated only when the message box returns 1, the first (Yes)
                    // button.
                    if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_DoYouWantToUpdateThePriceMessage"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                    {
                        SetUnitPriceForProductionOrder(dataTable, itemEvent.Row - 1);
                        SetUnitPriceForPurchaseDocuments(dataTable, itemEvent.Row - 1);
                    }
                    mtx.LoadFromDataSource();
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                    return;
                }
                else if (cFLEvent.ChooseFromListUID == "2")
                {
                    string whsCode = dataObject.GetValue("WhsCode", 0).ToString();
                    dataTable.SetValue("9", itemEvent.Row - 1, whsCode);
                    SetUnitPriceForProductionOrder(dataTable, itemEvent.Row - 1);
                    // Business place columns are touched only when multiple business places are
                    // enabled. Otherwise they keep their old values.
                    if (AdministrationTools.IsMultipleBusinessPlaceEnabled())
                    {
                        KeyValuePair<string, string> businessPlaceValues = GetBusinessPlacesForWarehouse(whsCode);
                        // An empty key from the warehouse lookup clears both business place
                        // columns, so a business place from a previously chosen warehouse does not
                        // stay on the row.
                        if (!string.IsNullOrEmpty(businessPlaceValues.Key))
                        {
                            dataTable.SetValue("2000", itemEvent.Row - 1, businessPlaceValues.Key);
                            dataTable.SetValue("BsPlcName", itemEvent.Row - 1, businessPlaceValues.Value);
                        }
                        else
                        {
                            dataTable.SetValue("2000", itemEvent.Row - 1, "");
                            dataTable.SetValue("BsPlcName", itemEvent.Row - 1, "");
                        }
                    }
                    mtx.LoadFromDataSource();
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                    return;
                }
                else if (cFLEvent.ChooseFromListUID == "CFL_FromWarehouse")
                {
                    string whsCode = dataObject.GetValue("WhsCode", 0).ToString();
                    // The source warehouse is written to its own column. Unlike the branch for
                    // chooser "2", this one does not handle business places.
                    dataTable.SetValue("1250002012", itemEvent.Row - 1, whsCode);
                    SetUnitPriceForProductionOrder(dataTable, itemEvent.Row - 1);
                    mtx.LoadFromDataSource();
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                    return;
                }
                else if (cFLEvent.ChooseFromListUID == "CFL_UnitOfMeasure")
                {
                    string uomCode = dataObject.GetValue("UomCode", 0).ToString();
                    // Only the UoM code is stored here. UpdateUnitOfMeasure then works out the
                    // rest of the row from it, and prices are not recalculated in this branch.
                    dataTable.SetValue("1470002016", itemEvent.Row - 1, uomCode);
                    UpdateUnitOfMeasure(dataTable, itemEvent.Row - 1);
                    mtx.LoadFromDataSourceEx(false);
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                    return;
                }
            }
        }
    }
}
