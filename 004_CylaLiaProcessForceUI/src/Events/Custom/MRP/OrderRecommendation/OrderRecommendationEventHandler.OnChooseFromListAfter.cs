/*
 * Handles the after-event of the choose-from-list pickers on the order recommendation form. It
 * reads the first selected record, writes its values into the matching row of the "OrdRecDT" data
 * table behind matrix "3", and refreshes that row's prices. The ChooseFromListUID picks the
 * branch, and every branch follows the same order: flush matrix edits to the table, set columns,
 * recalculate prices through SetUnitPriceForProductionOrder and SetUnitPriceForPurchaseDocuments,
 * reload the matrix, then switch the form to update mode. The unit-of-measure branch keeps a unit
 * group in UnitGroupData between events and can recompute prices from a SAP-determined price or a
 * UoM price query.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Tools.Converters;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Matrix rows are 1-based and data table rows are 0-based, so every write uses
        /// itemEvent.Row - 1; for example, a pick on matrix row 3 updates table row 2. Only the
        /// first selected record (index 0) is read in each branch.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var choooseFromListEvent = itemEvent.CFL_Event;
            var cflSelected = choooseFromListEvent.SelectedObjects;

            // Nothing is written unless the list returned selected objects, so a cancelled pick
            // leaves the row and the form mode unchanged.
            if (!(cflSelected is null))
            {
                var oForm = itemEvent.CurrentForm;
                var DataTable = oForm.DataSources.DataTables.Item("OrdRecDT");
                var oMatrix = oForm.Items.Item("3").Specific as Matrix;

                // Unsaved matrix edits are copied into the data table first; otherwise the
                // LoadFromDataSource call at the end of each branch would reload old table values
                // over what the user typed.
                oMatrix.FlushToDataSource();
                // Revision pick: the revision code comes from the selected record and its name is
                // looked up by item code and revision, then both prices are recalculated because
                // they can depend on the revision.
                if (choooseFromListEvent.ChooseFromListUID == "4")
                {
                    string itemCode = cflSelected.GetValue("U_ItemCode", 0).ToString();
                    string revison = cflSelected.GetValue("U_Revision", 0).ToString();

                    string revName = GetRevisionName(itemCode, revison);

                    DataTable.SetValue("RevCodeCol", itemEvent.Row - 1, revison);
                    DataTable.SetValue("RevNameCol", itemEvent.Row - 1, revName);

                    SetUnitPriceForProductionOrder(DataTable, itemEvent.Row - 1);
                    SetUnitPriceForPurchaseDocuments(DataTable, itemEvent.Row - 1);

                    oMatrix.LoadFromDataSource();
                    // Update mode marks the form as changed after the matrix reload, and each
                    // branch below ends with the same two steps.
                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if (choooseFromListEvent.ChooseFromListUID == "3")
                {
                    string itemCode = cflSelected.GetValue("ItemCode", 0).ToString();
                    string itemName = cflSelected.GetValue("ItemName", 0).ToString();

                    CodeDescriptionContainer rev = CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetDefaultRevision("", itemCode);
                    var revison = rev.Code;
                    var revName = rev.Description;

                    DataTable.SetValue("7", itemEvent.Row - 1, itemCode);
                    DataTable.SetValue("6", itemEvent.Row - 1, itemName);
                    DataTable.SetValue("RevCodeCol", itemEvent.Row - 1, revison);
                    DataTable.SetValue("RevNameCol", itemEvent.Row - 1, revName);
                    DataTable.SetValue("DefUnitGrp", itemEvent.Row - 1, cflSelected.GetValue("UgpEntry", 0).ToString());

                    SetUnitPriceForProductionOrder(DataTable, itemEvent.Row - 1);
                    SetUnitPriceForPurchaseDocuments(DataTable, itemEvent.Row - 1);

                    oMatrix.LoadFromDataSource();
                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if (choooseFromListEvent.ChooseFromListUID == "CFL_ItemCodes")
                {
                    string itemCode = cflSelected.GetValue("ItemCode", 0).ToString();
                    string itemName = cflSelected.GetValue("ItemName", 0).ToString();
                    string defUnitGrp = cflSelected.GetValue("UgpEntry", 0).ToString();

                    CodeDescriptionContainer rev = CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetDefaultRevision("", itemCode);
                    var revison = rev.Code;
                    var revName = rev.Description;

                    DataTable.SetValue("7", itemEvent.Row - 1, itemCode);
                    DataTable.SetValue("6", itemEvent.Row - 1, itemName);
                    DataTable.SetValue("RevCodeCol", itemEvent.Row - 1, revison);
                    DataTable.SetValue("RevNameCol", itemEvent.Row - 1, revName);
                    DataTable.SetValue("DefUnitGrp", itemEvent.Row - 1, defUnitGrp);

                    SetUnitPriceForProductionOrder(DataTable, itemEvent.Row - 1);
                    SetUnitPriceForPurchaseDocuments(DataTable, itemEvent.Row - 1);

                    oMatrix.LoadFromDataSource();
                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if (choooseFromListEvent.ChooseFromListUID == "CFL_BlanketAgreement")
                {
                    string itemCode = cflSelected.GetValue("Number", 0).ToString();

                    DataTable.SetValue("1980002022", itemEvent.Row - 1, itemCode);

                    SetUnitPriceForProductionOrder(DataTable, itemEvent.Row - 1);

                    oMatrix.LoadFromDataSource();
                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if (choooseFromListEvent.ChooseFromListUID == "1")
                {
                    string vendorCode = cflSelected.GetValue("CardCode", 0).ToString();
                    string vendorName = cflSelected.GetValue("CardName", 0).ToString();

                    DataTable.SetValue("12", itemEvent.Row - 1, vendorCode);
                    DataTable.SetValue("11", itemEvent.Row - 1, vendorName);

                    if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_DoYouWantToUpdateThePriceMessage"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                    {
                        SetUnitPriceForProductionOrder(DataTable, itemEvent.Row - 1);
                        SetUnitPriceForPurchaseDocuments(DataTable, itemEvent.Row - 1);
                    }

                    oMatrix.LoadFromDataSource();
                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if (choooseFromListEvent.ChooseFromListUID == "2")
                {
                    string toWarehouse = cflSelected.GetValue("WhsCode", 0).ToString();

                    DataTable.SetValue("9", itemEvent.Row - 1, toWarehouse);

                    SetUnitPriceForProductionOrder(DataTable, itemEvent.Row - 1);
                    if (AdministrationTools.IsMultipleBusinessPlaceEnabled())
                    {
                        var branches = GetBusinessPlacesForWarehouse(toWarehouse);

                        if (!string.IsNullOrEmpty(branches.Key))
                        {
                            DataTable.SetValue("2000", itemEvent.Row - 1, branches.Key);
                            DataTable.SetValue("BsPlcName", itemEvent.Row - 1, branches.Value);
                        }
                        else
                        {
                            DataTable.SetValue("2000", itemEvent.Row - 1, "");
                            DataTable.SetValue("BsPlcName", itemEvent.Row - 1, "");
                        }
                    }

                    oMatrix.LoadFromDataSource();
                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if (choooseFromListEvent.ChooseFromListUID == "CFL_FromWarehouse")
                {
                    string fromWarehouse = cflSelected.GetValue("WhsCode", 0).ToString();

                    DataTable.SetValue("1250002012", itemEvent.Row - 1, fromWarehouse);

                    SetUnitPriceForProductionOrder(DataTable, itemEvent.Row - 1);

                    oMatrix.LoadFromDataSource();
                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if (choooseFromListEvent.ChooseFromListUID == "CFL_UnitOfMeasure")
                {
                    string currentItemGroup = DataTable.GetValue("DefUnitGrp", itemEvent.Row - 1).ToString();

                    // The unit group is reloaded only when none is held yet or the row's group
                    // differs from the held one; two picks on rows with the same group reuse a
                    // single Retrieve.
                    bool isValidItemGroup = !(UnitGroupData is null) && currentItemGroup.Equals(UnitGroupData.GroupId);
                    if (!isValidItemGroup)
                    {
                        UnitGroupData = new UnitOfMeasureGroup("", currentItemGroup);
                        UnitGroupData.Retrieve();
                    }

                    string uomCode = cflSelected.GetValue("UomCode", 0).ToString();


                    // With an empty UoM code nothing is written and the matrix is not reloaded.
                    if (!string.IsNullOrEmpty(uomCode))
                    {
                        // The picked code is matched against the group's units; a code that is not
                        // in the group leaves the row's values unchanged, though the matrix is
                        // still reloaded below.
                        UnitOfMeasure uomData = UnitGroupData.UnitOfMeasures.Where(x => x.Code == uomCode).FirstOrDefault();

                        if (!(uomData is null))
                        {
                            DataTable.SetValue("1470002018", itemEvent.Row - 1, uomData.Entry);
                            DataTable.SetValue("1470002016", itemEvent.Row - 1, uomCode);
                            DataTable.SetValue("4", itemEvent.Row - 1, uomData.Name);
                            DataTable.SetValue("18", itemEvent.Row - 1, uomData.BaseQuantity);
                            double baseUomQty = (double)DataTable.GetValue("BaseUomQty", itemEvent.Row - 1);
                            // Order quantity is the base quantity divided by the unit's base
                            // quantity; for example, 24 base units with a unit of 12 gives 2.
                            DataTable.SetValue("5", itemEvent.Row - 1, baseUomQty / uomData.BaseQuantity);

                            if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_DoYouWantToUpdateUoMPrice"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 1)
                            {
                                // For the default unit the shared price helpers are enough; other
                                // units need a price for that specific unit, computed below.
                                if (uomData.IsDefault)
                                {
                                    SetUnitPriceForProductionOrder(DataTable, itemEvent.Row - 1);
                                    SetUnitPriceForPurchaseDocuments(DataTable, itemEvent.Row - 1);
                                }
                                else
                                {
                                    var itemCode = DataTable.GetValue("7", itemEvent.Row - 1);
                                    var vendorCode = DataTable.GetValue("12", itemEvent.Row - 1);
                                    var quantity = DataTable.GetValue("5", itemEvent.Row - 1);
                                    var date = DataTable.GetValue("3", itemEvent.Row - 1);
                                    // The UoM entry is read back from the table just written
                                    // above, so it is the picked unit's entry.
                                    int uomEntry = (int)DataTable.GetValue("1470002018", itemEvent.Row - 1);


                                    // Two pricing paths: a SAP-determined price for vendor, item,
                                    // quantity, date and unit, or a UoM price from MRPBaseQueries.
                                    // The SAP path clears the blanket agreement column
                                    // "1980002022".
                                    if (OrderRecommendationDataTransferer.UseSapDeterminedPrice())
                                    {
                                        var price = OrderRecommendationDataTransferer.GetSapDeterminedPrice(vendorCode, itemCode, quantity, date, uomEntry);
                                        DataTable.SetValue("1980002022", itemEvent.Row - 1, "");
                                        DataTable.SetValue("10000023", itemEvent.Row - 1, price.Price);
                                        DataTable.SetValue("CurCode", itemEvent.Row - 1, price.CurrencyCode);

                                        // The converter takes a "price currency" string, for
                                        // example "50 EUR", and only a successful conversion
                                        // updates the formatted "UnitPrice" column.
                                        var convertedPrice = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", price.Price, price.CurrencyCode));

                                        if (convertedPrice.Success)
                                        {
                                            DataTable.SetValue("UnitPrice", itemEvent.Row - 1, convertedPrice.ConvertedValue);
                                        }

                                        var discount = price.Discount;
                                        double unitPrice = 0;
                                        // Discount is a percentage; 100 or more gives a zero
                                        // price. For example, price 50 with discount 10 gives 50 /
                                        // 100 * 90 = 45.
                                        if (discount >= 100)
                                            unitPrice = 0;
                                        else
                                            unitPrice = (double)(price.Price / 100 * (100 - discount));

                                        DataTable.SetValue("10000025", itemEvent.Row - 1, price.Discount);
                                        DataTable.SetValue("10", itemEvent.Row - 1, unitPrice);

                                        var discountedPrice = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", unitPrice, price.CurrencyCode));

                                        if (discountedPrice.Success)
                                        {
                                            DataTable.SetValue("AftDisCur", itemEvent.Row - 1, discountedPrice.ConvertedValue);
                                        }

                                        string StaticPriceCurrency = price.CurrencyCode;
                                        double currencyRatioToUseForExchange = 1d;

                                        // The total is expressed in local currency: a foreign
                                        // price is multiplied by the currency ratio for the row's
                                        // date, while a local price uses a ratio of 1.
                                        if (price.CurrencyCode != OrderRecommendationDataTransferer.LocalCurrency)
                                        {
                                            StaticPriceCurrency = OrderRecommendationDataTransferer.LocalCurrency;
                                            currencyRatioToUseForExchange = (double)OrderRecommendationDataTransferer.GetCurrencyRatio(price.CurrencyCode, date);
                                        }

                                        // For example, a unit price of 45 at ratio 1 and quantity
                                        // 2 gives a total of 90 in column "16".
                                        var totalPrice = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", unitPrice * currencyRatioToUseForExchange * quantity, StaticPriceCurrency));

                                        if (totalPrice.Success)
                                        {
                                            DataTable.SetValue("16", itemEvent.Row - 1, totalPrice.ConvertedValue);
                                        }
                                    }
                                    else
                                    {
                                        // The UoM price query result is written to column
                                        // "10000023" as returned and passed to the converter as
                                        // text. The currency code is set even when conversion
                                        // fails.
                                        var curAndRate = new MRPBaseQueries().GetUoMPrice("", itemCode, uomCode);
                                        DataTable.SetValue("10000023", itemEvent.Row - 1, curAndRate);
                                        PriceConversionData convertedSapUoMPrice = StaticPriceCurrencyConverter.Convert("", curAndRate.ToString());

                                        if (convertedSapUoMPrice.Success)
                                        {
                                            DataTable.SetValue("UnitPrice", itemEvent.Row - 1, convertedSapUoMPrice.ConvertedValue);
                                        }

                                        DataTable.SetValue("CurCode", itemEvent.Row - 1, convertedSapUoMPrice.CurrencyCode);


                                        // This path has no discount from a price lookup, so it
                                        // reuses the discount already on the row in column
                                        // "10000025", with the same 100-or-more rule as above.
                                        var ObjDiscount = DataTable.GetValue("10000025", itemEvent.Row - 1);
                                        double unitPrice = 0;
                                        if (ObjDiscount >= 100)
                                            unitPrice = 0;
                                        else
                                            unitPrice = (double)(curAndRate / 100 * (100 - ObjDiscount));

                                        DataTable.SetValue("10", itemEvent.Row - 1, unitPrice);

                                        // Only the number is passed to the converter here, with no
                                        // currency code in the string.
                                        PriceConversionData newCurAndRate = StaticPriceCurrencyConverter.Convert("", unitPrice.ToString());

                                        if (newCurAndRate.Success)
                                        {
                                            DataTable.SetValue("AftDisCur", itemEvent.Row - 1, newCurAndRate.ConvertedValue);
                                        }

                                        // The quantity is read back from column "5", which holds
                                        // the value computed from the picked unit, so the total
                                        // uses the new order quantity.
                                        var orderQuantity = DataTable.GetValue("5", itemEvent.Row - 1);
                                        var totalPrice = StaticPriceCurrencyConverter.Convert("", (unitPrice * orderQuantity).ToString());

                                        if (totalPrice.Success)
                                        {
                                            DataTable.SetValue("16", itemEvent.Row - 1, totalPrice.ConvertedValue);
                                        }
                                    }
                                }
                            }
                        }

                        // This reload runs for any non-empty UoM code, whether or not the unit
                        // matched or the prices were recomputed.
                        oMatrix.LoadFromDataSourceEx(false);
                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }
    }
}
