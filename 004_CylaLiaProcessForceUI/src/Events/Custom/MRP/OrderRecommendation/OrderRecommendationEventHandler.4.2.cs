/*
 * Recalculates the pricing columns of an order-recommendation matrix after one of its cells is
 * validated with a changed value. Each branch runs the same cycle. It flushes the matrix (item
 * "3") into the data table "OrdRecDT", reads and writes the edited row there, reloads the matrix
 * from the table, and releases each COM wrapper it obtained. Editing column "5" or "3" may first
 * apply a system-determined price from OrderRecommendationDataTransferer; otherwise that edit, and
 * edits to "UnitPrice" or "10000025", rerun the manual price, discount and total arithmetic.
 * Editing column "18" instead derives a new quantity from the stored base quantity.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Tools.Converters;
using CylaLia.ProcessForce.Tools.DataTransferers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    /// <summary>
    /// The handler is registered through EnableEvent under the key shown, and its only override is
    /// OnValidateAfter.
    /// </summary>
    [EnableEvent("DORBEFEN_OrdRec")]
    class OrderRecommendationEventHandler: ApplicationItemEvent
    {
        /// <summary>
        /// ItemChanged screens out validations where the value did not change. Matrix rows are
        /// numbered from 1 and data-table rows from 0, which is why every access uses Row - 1.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            // Column "18" is left out here because it has its own branch below, which recomputes
            // quantity instead of base quantity.
            if(itemEvent.ItemUID == "3" && itemEvent.ColUID != "18" && itemEvent.ItemChanged)
            {
                // Every path under this condition ends in a return, so the UnitPrice/discount
                // block further down is never reached from here.
                if(itemEvent.ColUID == "5" || itemEvent.ColUID == "3") {
                    // When system pricing is not in use, control goes straight to the manual
                    // recalculation after this block.
                    if (OrderRecommendationDataTransferer.UseSapDeterminedPrice())
                    {
                        // These COM wrappers are obtained one from another and are all released in
                        // the finally block below.
                        var items = oForm.Items;
                        var item = items.Item("3");
                        var specific = item.Specific as Matrix;
                        var dataSources = oForm.DataSources;
                        var dataTables = dataSources.DataTables;
                        var dataTable = dataTables.Item("OrdRecDT");
                        try
                        {
                            // Despite its name, col holds the zero-based data-table row of the
                            // edited matrix row.
                            int col = itemEvent.Row - 1;
                            // Flushing first makes the value just typed visible to GetValue;
                            // without it the table would still hold the previous cell value.
                            specific.FlushToDataSource();
                            string state = dataTable.GetValue("8", col);
                            // Only rows in state R, Q or P are offered the system-determined
                            // price. For any other state, or when the prompt is declined, nothing
                            // is written here and the manual recalculation below runs.
                            if(state == "R" || state == "Q" || state == "P")
                                if(ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_DoYouWantToUpdateThePriceMessage"), 1, Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1) {
                                    // MessageBox returns 1 for its first button, Yes. These reads
                                    // collect the arguments that GetSapDeterminedPrice takes.
                                    string doc = dataTable.GetValue("12", col);
                                    string vendor = dataTable.GetValue("7", col);
                                    double quantity = dataTable.GetValue("5", col);
                                    // Base quantity is quantity times the factor in column "18",
                                    // e.g. 5 × 12 = 60.
                                    dataTable.SetValue("BaseUomQty", col, quantity * (double)dataTable.GetValue("18", col));
                                    DateTime reqDate = dataTable.GetValue("3", col);
                                    int warehouse = dataTable.GetValue("1470002018", col);
                                    var convertedPriceDatas = OrderRecommendationDataTransferer.GetSapDeterminedPrice(doc, vendor,
                                        quantity, reqDate, warehouse);

                                    // Column "1980002022" is cleared before the new price values
                                    // are written.
                                    dataTable.SetValue("1980002022", col,
                                        "");
                                    // Column "10000023" gets the bare numeric price and CurCode
                                    // its currency code, the same pair the manual path takes from
                                    // its converter.
                                    dataTable.SetValue("10000023", col, convertedPriceDatas.Price);
                                    dataTable.SetValue("CurCode", col, convertedPriceDatas.CurrencyCode);
                                    // The converter is given an amount followed by a currency
                                    // code. UnitPrice is overwritten only when Success is true;
                                    // otherwise it keeps its previous value.
                                    var convertPriceCurrency =
                                        StaticPriceCurrencyConverter.Convert("", $"{convertedPriceDatas.Price} {convertedPriceDatas.CurrencyCode}");
                                    if (convertPriceCurrency.Success)
                                        dataTable.SetValue("UnitPrice", col, convertPriceCurrency.ConvertedValue);
                                    var discount = convertedPriceDatas.Discount;
                                    var priceAfterDiscount = 0.0;
                                    // A discount of 100 or more gives a zero price rather than a
                                    // negative one. Otherwise, e.g., price 50 and discount 20 give
                                    // 50 / 100 × 80 = 40.
                                    if(discount >= 100)
                                    {
                                        priceAfterDiscount = 0.0;
                                    } else
                                    {
                                        priceAfterDiscount = convertedPriceDatas.Price / 100 * (100 - discount);
                                    } 
                                    // Column "10000025" receives the discount and "10" the
                                    // discounted price as numbers, while AftDisCur gets the same
                                    // amount as a converted currency string.
                                    dataTable.SetValue("10000025", col, convertedPriceDatas.Discount);
                                    dataTable.SetValue("10", col, priceAfterDiscount);
                                    var convertDiscountCurrency =
                                        StaticPriceCurrencyConverter.Convert("",
                                            $"{priceAfterDiscount} {convertedPriceDatas.CurrencyCode}");
                                    if (convertDiscountCurrency.Success)
                                        dataTable.SetValue("AftDisCur", col, convertDiscountCurrency.ConvertedValue);

                                    var doFromCurrency = convertedPriceDatas.CurrencyCode;
                                    double ratio = 1.0;
                                    // A price already in local currency keeps ratio 1; any other
                                    // currency is scaled into local currency at the rate for the
                                    // requested date.
                                    if (convertedPriceDatas.CurrencyCode !=
                                        OrderRecommendationDataTransferer.LocalCurrency)
                                    {
                                        doFromCurrency = OrderRecommendationDataTransferer.LocalCurrency;
                                        ratio = OrderRecommendationDataTransferer.GetCurrencyRatio(
                                            convertedPriceDatas.CurrencyCode,
                                            reqDate);
                                    }
                                    // The total is discounted price × ratio × quantity, e.g. 40 ×
                                    // 1 × 3 = 120. It is written to column "16" only when the
                                    // conversion succeeds.
                                    var doConvert = StaticPriceCurrencyConverter.Convert("",
                                        $"{priceAfterDiscount * ratio * quantity} {doFromCurrency}");
                                    if (doConvert.Success)
                                        dataTable.SetValue("16", col, doConvert.ConvertedValue);

                                    // Pushes the updated table row back into the visible matrix.
                                    specific.LoadFromDataSourceEx(false);
                                    // This return, and the one in the catch, mean the recalculation
                                    // block below is skipped only when the system-determined price was applied.
                                    return;
                                }

                        }
                        catch (Exception ex)
                        {
                            // A failure while applying the system price is reported, and the
                            // handler stops without running the manual recalculation.
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                            return;
                        }
                        finally
                        {
                            // Releases every wrapper of the first attempt in reverse order of
                            // acquisition; this runs on return and on exceptions alike.
                            Memory.ReleaseComObject(dataTable);
                            Memory.ReleaseComObject(dataTables);
                            Memory.ReleaseComObject(dataSources);
                            Memory.ReleaseComObject(specific);
                            Memory.ReleaseComObject(item);
                            Memory.ReleaseComObject(items);
                        }
                    }
                    // Fresh references are needed because the ones above were already released in
                    // the finally block before control falls through to here.
                    var items2 = oForm.Items;
                    var item2 = items2.Item("3");
                    var specific2 = item2.Specific as Matrix;
                    var dataSources2 = oForm.DataSources;
                    var dataTables2 = dataSources2.DataTables;
                    var dataTable2 = dataTables2.Item("OrdRecDT");
                    try
                    {
                        specific2.FlushToDataSource();
                        // The unit-price cell is read as text and handed to the converter, which
                        // exposes it as Price, CurrencyCode and ConvertedValue.
                        dynamic price = dataTable2.GetValue("UnitPrice", itemEvent.Row - 1).ToString();
                        var convertPriceCurrency = new PriceCurrencyConverter("", price);
                        // A failed conversion only shows a status-bar message; the converter's
                        // values are still written to the row below.
                        if (!convertPriceCurrency.Convert(true))
                            StatusBarTools.DisplayMessage("CT_DS_OrderRecommendation_PriceCurrencyConversionError");

                        dataTable2.SetValue("UnitPrice",
                            itemEvent.Row - 1, convertPriceCurrency.ConvertedValue);
                        dataTable2.SetValue("10000023",
                            itemEvent.Row - 1, convertPriceCurrency.Price);
                        dataTable2.SetValue("CurCode",
                            itemEvent.Row - 1, convertPriceCurrency.CurrencyCode);
                        // Quantity, discount and date come from the row as flushed at the start of
                        // this block.
                        double quantity = dataTable2.GetValue("5", itemEvent.Row - 1);
                        double discount = dataTable2.GetValue("10000025", itemEvent.Row - 1);
                        DateTime orderRecDate = dataTable2.GetValue("3", itemEvent.Row - 1);
                        // The discounted unit price is the price less its percentage, e.g. 50 − 50
                        // × 0.2 = 40.
                        var afterDiscount = convertPriceCurrency.Price - convertPriceCurrency.Price * (discount / 100);
                        var convertAfterDiscountPriceCurrency = new PriceCurrencyConverter("", $"{afterDiscount} {convertPriceCurrency.CurrencyCode}");
                        // ConvertedValue is written whatever Convert(false) returns.
                        convertAfterDiscountPriceCurrency.Convert(false);
                        dataTable2.SetValue("AftDisCur",
                            itemEvent.Row - 1, convertAfterDiscountPriceCurrency.ConvertedValue);
                        // A foreign-currency total is stated in local currency at the rate for the
                        // recommendation date, e.g. ratio 1.1, quantity 3, price 50 and discount 20
                        // give 1.1 * (150 - 30) = 132.
                        var currencyDoFrom = convertPriceCurrency.CurrencyCode;
                        double ratio = 1.0;
                        if(convertPriceCurrency.CurrencyCode != OrderRecommendationDataTransferer.LocalCurrency)
                        {
                            currencyDoFrom = OrderRecommendationDataTransferer.LocalCurrency;
                            ratio = OrderRecommendationDataTransferer.GetCurrencyRatio(convertPriceCurrency.CurrencyCode,
                                orderRecDate);
                        }
                        var summary = ratio * (quantity * convertPriceCurrency.Price - quantity * convertPriceCurrency.Price * (discount / 100));
                        var convertSumPriceCurrency = new PriceCurrencyConverter("", $"{summary} {currencyDoFrom}");
                        convertSumPriceCurrency.Convert(false);
                        dataTable2.SetValue("16",
                            itemEvent.Row - 1, convertSumPriceCurrency.ConvertedValue);
                        // Base quantity is refreshed last, from the quantity and factor, using the
                        // same rule as the system-price path.
                        double uomBaseQty = dataTable2.GetValue("18", itemEvent.Row - 1);
                        var qty = quantity * uomBaseQty;
                        dataTable2.SetValue("BaseUomQty", itemEvent.Row - 1, qty);
                        specific2.LoadFromDataSourceEx(false);
                        // This return ends the handler after the manual recalculation for column
                        // "5" or "3".
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Errors are reported through ExceptionHandler and the handler ends
                        // without reloading the matrix.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                        return;
                    }
                    finally
                    {
                        // Releases this block's wrappers in reverse order, whichever way the block
                        // exits.
                        Memory.ReleaseComObject(dataTable2);
                        Memory.ReleaseComObject(dataTables2);
                        Memory.ReleaseComObject(dataSources2);
                        Memory.ReleaseComObject(specific2);
                        Memory.ReleaseComObject(item2);
                        Memory.ReleaseComObject(items2);
                    }
                }
                // Editing the unit price or the discount reruns the same recalculation as above,
                // using the stored quantity and factor. This block has no early return.
                if(itemEvent.ColUID == "UnitPrice" || itemEvent.ColUID == "10000025")
                {
                    var items = oForm.Items;
                    var item = items.Item("3");
                    var specific = item.Specific as Matrix;
                    var dataSources = oForm.DataSources;
                    var dataTables = dataSources.DataTables;
                    var dataTable = dataTables.Item("OrdRecDT");
                    try
                    {
                        specific.FlushToDataSource();
                        // The edited price text is reparsed, so the converter's normalized value
                        // replaces what was typed.
                        dynamic price = dataTable.GetValue("UnitPrice", itemEvent.Row - 1).ToString();
                        var convertPriceCurrency = new PriceCurrencyConverter("", price);
                        // A failed conversion only shows a status-bar message; the writes below
                        // still happen.
                        if (!convertPriceCurrency.Convert(true))
                            StatusBarTools.DisplayMessage("CT_DS_OrderRecommendation_PriceCurrencyConversionError");

                        dataTable.SetValue("UnitPrice",
                            itemEvent.Row - 1, convertPriceCurrency.ConvertedValue);
                        dataTable.SetValue("10000023",
                            itemEvent.Row - 1, convertPriceCurrency.Price);
                        dataTable.SetValue("CurCode",
                            itemEvent.Row - 1, convertPriceCurrency.CurrencyCode);
                        double quantity = dataTable.GetValue("5", itemEvent.Row - 1);
                        double discount = dataTable.GetValue("10000025", itemEvent.Row - 1);
                        DateTime orderRecDate = dataTable.GetValue("3", itemEvent.Row - 1);
                        // E.g. price 80 and discount 25 give 80 − 20 = 60.
                        var afterDiscount = convertPriceCurrency.Price - convertPriceCurrency.Price * (discount/100);
                        var convertAfterDiscountPriceCurrency = new PriceCurrencyConverter("", $"{afterDiscount} {convertPriceCurrency.CurrencyCode}");
                        convertAfterDiscountPriceCurrency.Convert(false);
                        dataTable.SetValue("AftDisCur",
                            itemEvent.Row - 1, convertAfterDiscountPriceCurrency.ConvertedValue);
                        var currencyDoFrom = convertPriceCurrency.CurrencyCode;
                        double ratio = 1.0;
                        // Only a price in a foreign currency triggers a rate lookup for the
                        // recommendation date.
                        if(convertPriceCurrency.CurrencyCode != OrderRecommendationDataTransferer.LocalCurrency)
                        {
                            currencyDoFrom = OrderRecommendationDataTransferer.LocalCurrency;
                            ratio = OrderRecommendationDataTransferer.GetCurrencyRatio(convertPriceCurrency.CurrencyCode,
                                orderRecDate);
                        }
                        // E.g. ratio 1, quantity 2, price 30 and discount 10 give 60 − 6 = 54 in
                        // local currency.
                        var sum = ratio * (quantity * convertPriceCurrency.Price - quantity * convertPriceCurrency.Price * (discount / 100));
                        var convertSumPriceCurrency = new PriceCurrencyConverter("", $"{sum} {currencyDoFrom}");
                        convertSumPriceCurrency.Convert(false);
                        dataTable.SetValue("16",
                            itemEvent.Row - 1, convertSumPriceCurrency.ConvertedValue);
                        // Base quantity is refreshed from the current quantity, since the price
                        // edit does not change it.
                        double uomBaseQty = dataTable.GetValue("18", itemEvent.Row - 1);
                        var qty = quantity * uomBaseQty;
                        dataTable.SetValue("BaseUomQty", itemEvent.Row - 1, qty);
                        // The reload makes all the recalculated columns visible at once.
                        specific.LoadFromDataSourceEx(false);
                    }
                    catch (Exception ex)
                    {
                        // Failures are reported, and the matrix is not reloaded.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Releases this block's wrappers in reverse order, whichever way the block
                        // exits.
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(specific);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                    }
                }
            } else if(itemEvent.ItemUID == "3" && itemEvent.ColUID == "18" && itemEvent.ItemChanged)
            {
                // An edit to column "18" keeps the stored base quantity fixed and recomputes
                // quantity from it. The price and total that follow use newQuantity.
                var items = oForm.Items;
                var item = items.Item("3");
                var specific = item.Specific as Matrix;
                var dataSources = oForm.DataSources;
                var dataTables = dataSources.DataTables;
                var dataTable = dataTables.Item("OrdRecDT");
                try
                {
                    specific.FlushToDataSource();
                    // Both values are read after the flush, so the factor is the one just entered.
                    double qty = dataTable.GetValue("BaseUomQty", itemEvent.Row - 1);
                    double uomBaseQty = dataTable.GetValue("18", itemEvent.Row - 1);
                    // This inverts the base-quantity rule, e.g. 60 base units with factor 12 give
                    // quantity 5; a factor of 0 keeps the current quantity.
                    double newQuantity = uomBaseQty != 0 ? qty / uomBaseQty : dataTable.GetValue("5", itemEvent.Row - 1);
                    // The derived quantity is written before the price is reprocessed, so the
                    // single reload shows both together.
                    dataTable.SetValue("5", itemEvent.Row - 1, newQuantity);
                    dynamic price = dataTable.GetValue("UnitPrice", itemEvent.Row - 1).ToString();
                    var convertPriceCurrency = new PriceCurrencyConverter("", price);
                    // As in the other branches, a failed conversion only shows a status-bar
                    // message, and the converter's values are still written.
                    if (!convertPriceCurrency.Convert(true))
                        StatusBarTools.DisplayMessage("CT_DS_OrderRecommendation_PriceCurrencyConversionError");

                    dataTable.SetValue("UnitPrice",
                        itemEvent.Row - 1, convertPriceCurrency.ConvertedValue);
                    dataTable.SetValue("10000023",
                        itemEvent.Row - 1, convertPriceCurrency.Price);
                    dataTable.SetValue("CurCode",
                        itemEvent.Row - 1, convertPriceCurrency.CurrencyCode);
                    double discount = dataTable.GetValue("10000025", itemEvent.Row - 1);
                    // E.g. price 10 and discount 10 give 10 − 1 = 9.
                    var afterDiscount = convertPriceCurrency.Price - convertPriceCurrency.Price * (discount / 100);
                    var convertAfterDiscountPriceCurrency = new PriceCurrencyConverter("", $"{afterDiscount} {convertPriceCurrency.CurrencyCode}");
                    convertAfterDiscountPriceCurrency.Convert(false);
                    dataTable.SetValue("AftDisCur",
                        itemEvent.Row - 1, convertAfterDiscountPriceCurrency.ConvertedValue);
                    // Here the total is computed in the price's own currency with no rate lookup,
                    // e.g. quantity 5, price 10 and discount 10 give 50 − 5 = 45.
                    var summary = newQuantity * convertPriceCurrency.Price - newQuantity * convertPriceCurrency.Price * (discount / 100);
                    var convertSumPriceCurrency = new PriceCurrencyConverter("", $"{summary} {convertPriceCurrency.CurrencyCode}");
                    convertSumPriceCurrency.Convert(false);
                    dataTable.SetValue("16",
                        itemEvent.Row - 1, convertSumPriceCurrency.ConvertedValue);
                    // Pushes the new quantity, price columns and total back into the matrix.
                    specific.LoadFromDataSourceEx(false);
                }
                catch (Exception ex)
                {
                    // Errors are reported, and the matrix keeps its flushed contents without a
                    // reload.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Releases this branch's wrappers in reverse order of acquisition.
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(specific);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
            }
        }
    }
}
