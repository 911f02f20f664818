/*
 * Recalculates one row of the order recommendation matrix after the user changes a cell, so that
 * the quantity, base quantity, price, discount and line total columns of the OrdRecDT data table
 * agree with each other. The changed column decides the path. A quantity or date edit can refetch
 * a system-determined price after a Yes/No prompt, and otherwise recomputes from the row's own
 * unit price. A price or discount edit recomputes the totals. A conversion rate edit derives the
 * quantity from the base quantity. Every path flushes the matrix into the data table, edits the
 * table row, loads it back into the matrix and releases the COM objects it took from the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using System;
using System.Text;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Items.MRP;
using CylaLia.ProcessForce.API.Items.Production;
using CylaLia.ProcessForce.API.Tools.DataTransferers;
using CylaLia.ProcessForce.API.Tools.EventHandlers.Classes;
using CylaLia.ProcessForce.API.Tools.UDO;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.Tools.EventHandlers.Classes;
using CylaLia.ProcessForce.WarehouseSimulationController;
using CylaLia.ProcessForce.UI.TouchPad.TouchMenus;
using CylaLia.ProcessForce.UI.TouchPad.TouchMenus.TouchMenu_Classes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools.Converters;
using CylaLia.ProcessForce.Tools.DataTransferers.OrderRecommendations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent("DORBEFEN_OrdRec")]
    partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Acts only on matrix "3" and only on the row given by itemEvent.Row. Each column group
        /// below gets its own copies of the form's COM objects and releases them before the next
        /// group runs.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            // ItemChanged keeps the recalculation from running when a cell is left without a new
            // value.
            if (itemEvent.ItemUID == "3" && itemEvent.ItemChanged)
            {
                // Columns 5 and 3 are the entered quantity and the pricing date, both of which
                // feed the price lookup below.
                if (itemEvent.ColUID == "5" || itemEvent.ColUID == "3")
                {
                    // Becomes true only after the system price has been written back in full.
                    // While it is false, the recalculation from the row's own unit price runs
                    // below. That includes the case where anything in the try block throws, so a
                    // failed price lookup still gets its totals recomputed.
                    var sapPriceApplied = false;
                    // With this setting off, the row is always recomputed from its current unit
                    // price and the user is never asked.
                    if (OrderRecommendationDataTransferer.UseSapDeterminedPrice())
                    {
                        var items = frm.Items;
                        var matrixItem = items.Item("3");
                        var matrix = matrixItem.Specific as Matrix;
                        var dataSources = frm.DataSources;
                        var dataTables = dataSources.DataTables;
                        var dataTable = dataTables.Item("OrdRecDT");
                        try
                        {
                            // Matrix rows are numbered from 1 and data table rows from 0, so
                            // matrix row 1 is table row 0.
                            var selectedRow = itemEvent.Row - 1;
                            // Copies the user's edit from the matrix into the data table. Without
                            // it, the reads below would see the value from before the edit.
                            matrix.FlushToDataSource();
                            double conversionRate = dataTable.GetValue("18", selectedRow);
                            double enteredQuantity = dataTable.GetValue("5", selectedRow);
                            // Base quantity is the entered quantity times the conversion rate: 10
                            // at rate 12 gives 120.
                            dataTable.SetValue("BaseUomQty", selectedRow, enteredQuantity * conversionRate);
                            string orderType = dataTable.GetValue("8", selectedRow);
                            // The price is offered only for order types R, Q and P. Other types
                            // get the totals recalculated below, and the user is not asked.
                            if (orderType == "R" || orderType == "Q" || orderType == "P")
                            {
                                // The price is refetched only when the user picks the first
                                // button, "Yes"; any other answer keeps the row's price and
                                // recalculates the totals below.
                                if (CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_DoYouWantToUpdateThePriceMessage"), 1, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("No")) == 1)
                                {
                                    // Item, currency, quantity, pricing date and price list all
                                    // come from the edited row, so a new quantity or date can give
                                    // a different price.
                                    string itemCode = dataTable.GetValue("12", selectedRow);
                                    string currencycode = dataTable.GetValue("7", selectedRow);
                                    Double quantity = dataTable.GetValue("5", selectedRow);
                                    DateTime pricingDate = dataTable.GetValue("3", selectedRow);
                                    Int32 pricingListId = dataTable.GetValue("1470002018", selectedRow);
                                    // The returned object supplies the price, its currency code
                                    // and a discount percentage, which are written to the row
                                    // below.
                                    var priceDt = OrderRecommendationDataTransferer.GetSapDeterminedPrice(itemCode, currencycode, quantity, pricingDate, pricingListId);
                                    dataTable.SetValue("1980002022", selectedRow, "");
                                    dataTable.SetValue("10000023", selectedRow, priceDt.Price);
                                    dataTable.SetValue("CurCode", selectedRow, priceDt.CurrencyCode);
                                    // The converter takes the price and code as one text, for
                                    // example "50 EUR". UnitPrice is written only when the
                                    // conversion succeeds, while 10000023 and CurCode already hold
                                    // the new values.
                                    PriceConversionData unitPricecConversionResult = StaticPriceCurrencyConverter.Convert("",$"{priceDt.Price} {priceDt.CurrencyCode}");
                                    if (unitPricecConversionResult.Success)
                                    {
                                        dataTable.SetValue("UnitPrice", selectedRow, unitPricecConversionResult.ConvertedValue);
                                    }
                                    var discount = priceDt.Discount;
                                    var calculateAfterDiscountValue = 0.0;
                                    // A discount of 100 or more gives a price after discount of 0.
                                    // Otherwise, price 50 with discount 20 gives 50 / 100 * 80 =
                                    // 40.
                                    if (discount >= 100)
                                    {
                                        calculateAfterDiscountValue = 0;
                                    }
                                    else
                                    {
                                        calculateAfterDiscountValue = (priceDt.Price / 100) * (100 - discount);
                                    }
                                    // Column 10000025 takes the fetched discount and column 10
                                    // takes the numeric price after discount. AftDisCur gets the
                                    // same value as text with the currency code, and only if that
                                    // conversion succeeds.
                                    dataTable.SetValue("10000025", selectedRow, priceDt.Discount);
                                    dataTable.SetValue("10", selectedRow, calculateAfterDiscountValue);
                                    PriceConversionData valueAfterDiscountConversionResult = StaticPriceCurrencyConverter.Convert("", $"{calculateAfterDiscountValue} {priceDt.CurrencyCode}");
                                    if (valueAfterDiscountConversionResult.Success)
                                    {
                                        dataTable.SetValue("AftDisCur", selectedRow, valueAfterDiscountConversionResult.ConvertedValue);
                                    }

                                    // The line total is kept in local currency. A foreign price is
                                    // multiplied by the rate for the pricing date, and a local one
                                    // by 1.
                                    var currency = priceDt.CurrencyCode;
                                    var currencyrate = 1.0;
                                    if (priceDt.CurrencyCode != OrderRecommendationDataTransferer.LocalCurrency)
                                    {
                                        currency = OrderRecommendationDataTransferer.LocalCurrency;
                                        currencyrate = OrderRecommendationDataTransferer.GetCurrencyRatio(priceDt.CurrencyCode, pricingDate);
                                    }
                                    // Line total is price after discount times rate times
                                    // quantity, so 40 * 4.2 * 10 = 1680, passed as text with the
                                    // currency code. Column 16 is left unchanged if the conversion
                                    // fails.
                                    PriceConversionData conversionResult = StaticPriceCurrencyConverter.Convert("",$"{((calculateAfterDiscountValue*currencyrate)*quantity)} {currency}");
                                    if (conversionResult.Success)
                                    {
                                        dataTable.SetValue("16", selectedRow, conversionResult.ConvertedValue);
                                    }
                                    // Pushes the updated table row back into the matrix so the
                                    // user sees the new values.
                                    matrix.LoadFromDataSourceEx();
                                    // Set last, so an exception on any earlier line leaves it
                                    // false and the fallback below runs.
                                    sapPriceApplied = true;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // The error is registered and not rethrown, so the handler carries on
                            // and the finally block still runs.
                            ExceptionHandler.RegisterError(e.Message, ignoreMessage: true, ex: e);
                        }
                        finally
                        {
                            // The COM objects taken from the form are released in the reverse
                            // order they were obtained, on success and on failure alike.
                            Memory.ReleaseComObject(dataTable);
                            Memory.ReleaseComObject(dataTables);
                            Memory.ReleaseComObject(dataSources);
                            Memory.ReleaseComObject(matrix);
                            Memory.ReleaseComObject(matrixItem);
                            Memory.ReleaseComObject(items);
                        }
                    }
                    // Reached when the system price is switched off, the order type is not offered
                    // a price, the user declined, or the lookup failed.
                    if (!sapPriceApplied)
                    {
                        var items = frm.Items;
                        var matrixItem = items.Item("3");
                        var matrix = matrixItem.Specific as Matrix;
                        var dataSources = frm.DataSources;
                        var dataTables = dataSources.DataTables;
                        var dataTable = dataTables.Item("OrdRecDT");
                        try
                        {
                            // Flushes again because this block works with its own set of COM
                            // objects and must read the matrix's current cells.
                            matrix.FlushToDataSource();
                            var unitPrice = dataTable.GetValue("UnitPrice", itemEvent.Row - 1);
                            // UnitPrice holds the price and currency as one text, and the
                            // converter splits it.
                            var priceCurrency = new PriceCurrencyConverter("", $"{unitPrice}");
                            if (!priceCurrency.Convert())
                            {
                                // A failed conversion only shows a status bar message. The
                                // converter's values are still written below.
                                StatusBarTools.DisplayMessage("CT_DS_OrderRecommendation_PriceCurrencyConversionError");
                            }
                            // UnitPrice is rewritten with ConvertedValue, and the numeric price
                            // and code go to 10000023 and CurCode. This keeps them consistent with
                            // the text the user typed.
                            dataTable.SetValue("UnitPrice", itemEvent.Row - 1, priceCurrency.ConvertedValue);
                            dataTable.SetValue("10000023", itemEvent.Row - 1, priceCurrency.Price);
                            dataTable.SetValue("CurCode", itemEvent.Row - 1, priceCurrency.CurrencyCode);
                            double isp = dataTable.GetValue("5", itemEvent.Row - 1);
                            double disp = dataTable.GetValue("10000025", itemEvent.Row - 1);
                            // Price after discount: 50 with discount 20 gives 50 - 10 = 40.
                            var newaftdis = priceCurrency.Price - (priceCurrency.Price * (disp / 100));
                            var afterDis = new PriceCurrencyConverter("", $"{newaftdis} {priceCurrency.CurrencyCode}");
                            // The result of Convert(false) is not checked, so AftDisCur takes
                            // whatever ConvertedValue holds.
                            afterDis.Convert(false);
                            dataTable.SetValue("AftDisCur", itemEvent.Row - 1, afterDis.ConvertedValue);
                            DateTime pricingDate = dataTable.GetValue("3", itemEvent.Row - 1);
                            var currency = priceCurrency.CurrencyCode;
                            var currencyrate = 1.0;
                            // As in the other paths, a price in foreign currency gives a line total
                            // in local currency at the rate for the row's pricing date.
                            if (priceCurrency.CurrencyCode != OrderRecommendationDataTransferer.LocalCurrency)
                            {
                                currency = OrderRecommendationDataTransferer.LocalCurrency;
                                currencyrate = OrderRecommendationDataTransferer.GetCurrencyRatio(priceCurrency.CurrencyCode, pricingDate);
                            }
                            // Line total: quantity 10, price 50, discount 20 and rate 4.2 give
                            // 4.2 * (500 - 100) = 1680.
                            var afterDisVal = (currencyrate * ((isp * priceCurrency.Price) - ((isp * priceCurrency.Price) * (disp / 100))));
                            // The local-currency line total is formatted with its currency code
                            // before being written to column 16.
                            var lineCost = new PriceCurrencyConverter("", $"{afterDisVal} {currency}");
                            lineCost.Convert(false);
                            dataTable.SetValue("16", itemEvent.Row - 1, lineCost.ConvertedValue);
                            // Base quantity is refreshed from the quantity and rate, as in the
                            // system price path, so both columns stay in step.
                            double conversionRate = dataTable.GetValue("18", itemEvent.Row - 1);
                            var basequantity = isp * conversionRate;
                            dataTable.SetValue("BaseUomQty", itemEvent.Row - 1, basequantity);
                            // Loads the recomputed row back into the matrix.
                            matrix.LoadFromDataSourceEx();
                        }
                        catch (Exception e)
                        {
                            // Registered and not rethrown, like the other paths.
                            ExceptionHandler.RegisterError(e.Message, ignoreMessage: true, ex: e);
                        }
                        finally
                        {
                            // Same release order as above.
                            Memory.ReleaseComObject(dataTable);
                            Memory.ReleaseComObject(dataTables);
                            Memory.ReleaseComObject(dataSources);
                            Memory.ReleaseComObject(matrix);
                            Memory.ReleaseComObject(matrixItem);
                            Memory.ReleaseComObject(items);
                        }
                    }
                }
                // A unit price or discount edit recomputes the same figures as the fallback above
                // from the row's current values. No new price is fetched and the user is not
                // asked.
                if (itemEvent.ColUID == "UnitPrice" || itemEvent.ColUID == "10000025")
                {
                    var items = frm.Items;
                    var matrixItem = items.Item("3");
                    var matrix = matrixItem.Specific as Matrix;
                    var dataSources = frm.DataSources;
                    var dataTables = dataSources.DataTables;
                    var dataTable = dataTables.Item("OrdRecDT");
                    try
                    {
                        // Brings the edited price or discount into the data table before it is
                        // read.
                        matrix.FlushToDataSource();
                        var unitPrice = dataTable.GetValue("UnitPrice", itemEvent.Row - 1);
                        var priceCurrency = new PriceCurrencyConverter("", $"{unitPrice}");
                        // As above, a failed conversion shows a message but the converter's values
                        // are still written.
                        if (!priceCurrency.Convert())
                        {
                            StatusBarTools.DisplayMessage("CT_DS_OrderRecommendation_PriceCurrencyConversionError");
                        }
                        dataTable.SetValue("UnitPrice", itemEvent.Row - 1, priceCurrency.ConvertedValue);
                        dataTable.SetValue("10000023", itemEvent.Row - 1, priceCurrency.Price);
                        dataTable.SetValue("CurCode", itemEvent.Row - 1, priceCurrency.CurrencyCode);
                        double isp = dataTable.GetValue("5", itemEvent.Row - 1); 
                        double disp = dataTable.GetValue("10000025", itemEvent.Row - 1);
                        // The discount is applied to the unit price: 50 with discount 20 gives 40
                        // for AftDisCur.
                        var newaftdis = priceCurrency.Price - (priceCurrency.Price * (disp / 100));
                        var afterDis = new PriceCurrencyConverter("", $"{newaftdis} {priceCurrency.CurrencyCode}");
                        afterDis.Convert(false);
                        dataTable.SetValue("AftDisCur", itemEvent.Row - 1, afterDis.ConvertedValue);
                        // The pricing date picks the exchange rate when the price is in a foreign
                        // currency.
                        DateTime pricingDate = dataTable.GetValue("3", itemEvent.Row - 1);
                        var currency = priceCurrency.CurrencyCode;
                        var currencyrate = 1.0;
                        if (priceCurrency.CurrencyCode != OrderRecommendationDataTransferer.LocalCurrency)
                        {
                            currency = OrderRecommendationDataTransferer.LocalCurrency;
                            currencyrate = OrderRecommendationDataTransferer.GetCurrencyRatio(priceCurrency.CurrencyCode, pricingDate);
                        }
                        // Same formula as the fallback: quantity 10, price 50, discount 20 and
                        // rate 4.2 give 4.2 * (500 - 100) = 1680.
                        var lineCostAC = ((currencyrate * ((isp * priceCurrency.Price) - ((isp * priceCurrency.Price) * (disp / 100)))));

                        var lineCost = new PriceCurrencyConverter("", $"{lineCostAC} {currency}");
                        lineCost.Convert(false);
                        dataTable.SetValue("16", itemEvent.Row - 1, lineCost.ConvertedValue);
                        double conversionRate = dataTable.GetValue("18", itemEvent.Row - 1);
                        // The quantity itself is unchanged here, but the base quantity is still
                        // rewritten from it and the current rate.
                        var basequantity = isp * conversionRate;
                        dataTable.SetValue("BaseUomQty", itemEvent.Row - 1, basequantity);
                        // Loads the recomputed row back into the matrix.
                        matrix.LoadFromDataSourceEx();
                    }
                    catch (Exception e)
                    {
                        // Registered and not rethrown.
                        ExceptionHandler.RegisterError(e.Message, ignoreMessage: true, ex: e);
                    }
                    finally
                    {
                        // Same release order as the other paths.
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(matrixItem);
                        Memory.ReleaseComObject(items);
                    }
                }
                // A conversion rate edit keeps the base quantity fixed and derives a new quantity
                // from it, then recomputes the price columns for that quantity.
                if (itemEvent.ColUID == "18")
                {
                    var items = frm.Items;
                    var matrixItem = items.Item("3");
                    var matrix = matrixItem.Specific as Matrix;
                    var dataSources = frm.DataSources;
                    var dataTables = dataSources.DataTables;
                    var dataTable = dataTables.Item("OrdRecDT");
                    try
                    {
                        matrix.FlushToDataSource();
                        // The stored base quantity is read before anything is written, so it stays
                        // the fixed value of this path.
                        Double baseqty = dataTable.GetValue("BaseUomQty", itemEvent.Row - 1);
                        Double pr = dataTable.GetValue("18", itemEvent.Row - 1);
                        // Example: base quantity 120 with rate 12 gives quantity 10. A rate of 0
                        // keeps the current quantity.
                        Double calqty = pr != 0 ? baseqty / pr : dataTable.GetValue("5", itemEvent.Row - 1);
                        // The new quantity is written first and then used as isp, so the totals
                        // below match it.
                        dataTable.SetValue("5", itemEvent.Row - 1, calqty);
                        var unitPrice = dataTable.GetValue("UnitPrice", itemEvent.Row - 1);
                        var priceCurrency = new PriceCurrencyConverter("", $"{unitPrice}");
                        // A failed conversion of UnitPrice shows a message and carries on, as in
                        // the other paths.
                        if (!priceCurrency.Convert())
                        {
                            StatusBarTools.DisplayMessage("CT_DS_OrderRecommendation_PriceCurrencyConversionError");
                        }
                        dataTable.SetValue("UnitPrice", itemEvent.Row - 1, priceCurrency.ConvertedValue);
                        dataTable.SetValue("10000023", itemEvent.Row - 1, priceCurrency.Price);
                        dataTable.SetValue("CurCode", itemEvent.Row - 1, priceCurrency.CurrencyCode);
                        var isp = calqty;
                        double disp = dataTable.GetValue("10000025", itemEvent.Row - 1);
                        // Price after discount, as in the other paths: 50 with discount 20 gives
                        // 40.
                        var newaftdis = priceCurrency.Price - (priceCurrency.Price * (disp / 100));
                        var afterDis = new PriceCurrencyConverter("", $"{newaftdis} {priceCurrency.CurrencyCode}");
                        afterDis.Convert(false);
                        dataTable.SetValue("AftDisCur", itemEvent.Row - 1, afterDis.ConvertedValue);
                        // This line total applies no exchange rate and stays in the price's own
                        // currency. Quantity 10, price 50 and discount 20 give 500 - 100 = 400.
                        var lineCostAC = (((isp * priceCurrency.Price) - ((isp * priceCurrency.Price) * (disp / 100))));
                        var lineCost = new PriceCurrencyConverter("", $"{lineCostAC} {priceCurrency.CurrencyCode}");
                        lineCost.Convert(false);
                        dataTable.SetValue("16", itemEvent.Row - 1, lineCost.ConvertedValue);
                        // Loads the new quantity and totals back into the matrix.
                        matrix.LoadFromDataSourceEx();
                    }
                    catch (Exception e)
                    {
                        // Registered and not rethrown, so the finally block still releases the
                        // objects.
                        ExceptionHandler.RegisterError(e.Message, ignoreMessage: true, ex: e);
                    }
                    finally
                    {
                        // Same reverse-order release as the other paths.
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(matrixItem);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
        }
    }
}
