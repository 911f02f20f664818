/*
 * Fills the price columns of one MRP order recommendation row, but only when the row's type column
 * holds "W". It looks up a production order from the row's item, revision and column "9" values,
 * converts that order's price, then writes unit price, price, currency, discounted price and line
 * total back into the same row. Any exception is swallowed, so a failing step leaves the row
 * partly or wholly unchanged.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.EventArguments;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Validators;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.Models.Sequencer;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools.Converters;
using CylaLia.ProcessForce.SourceAdapters;
using CylaLia.Core.IoC;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        private void SetUnitPriceForProductionOrder(DataTable dataTable, int rowNo)
        {
            try
            {
                dynamic itemType = dataTable.GetValue("8", rowNo);
                if (itemType != "W")
                    return;

                dynamic itemCode = dataTable.GetValue("7", rowNo);
                dynamic revisionCode = dataTable.GetValue("RevCodeCol", rowNo);
                dynamic visOrder = dataTable.GetValue("9", rowNo);
                // All three lookup values must be non-empty, otherwise no query runs.
                if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revisionCode) || string.IsNullOrEmpty(visOrder))
                    return;
                MRPBaseQueries mrpBaseQueries = new MRPBaseQueries();
                using (CTRecordset recordset = mrpBaseQueries.GetProductionOrderUnitPrice("", itemCode, revisionCode, visOrder))
                {
                    // With no matching production order, nothing is written.
                    if (recordset.RecordCount == 0)
                        return;

                    // The first field of the first record is the id handed to the converter.
                    var productionOrerId = recordset.Fields.Item(0).Value;
                    PriceCurrencyConverter priceCurrencyConverter = new PriceCurrencyConverter("", productionOrerId.ToString());
                    // When this conversion fails, the row keeps its old price values.
                    if (!priceCurrencyConverter.Convert(false))
                        return;
                    dataTable.SetValue("UnitPrice", rowNo, priceCurrencyConverter.ConvertedValue);
                    dataTable.SetValue("10000023", rowNo, priceCurrencyConverter.Price);
                    dataTable.SetValue("CurCode", rowNo, priceCurrencyConverter.CurrencyCode);

                    // A cast that does not match the stored type throws and ends the method
                    // through the empty catch.
                    double planQty = (double)dataTable.GetValue("5", rowNo);
                    double discount = (double)dataTable.GetValue("10000025", rowNo);
                    // Discount is a percentage: price 200 with discount 10 gives 200 - 20 = 180.
                    double conversionAfterDiscount = priceCurrencyConverter.Price - priceCurrencyConverter.Price * (discount / 100);
                    // The converter input is the amount and currency code joined by a space; this
                    // result is not checked.
                    PriceCurrencyConverter prodCurrConv1 = new PriceCurrencyConverter("", $"{conversionAfterDiscount} {priceCurrencyConverter.CurrencyCode}");
                    prodCurrConv1.Convert(false);
                    dataTable.SetValue("AftDisCur", rowNo, prodCurrConv1.ConvertedValue);

                    // Quantity 5, price 200 and discount 10 give 1000 - 100 = 900.
                    double lineTotal = planQty * priceCurrencyConverter.Price - planQty * priceCurrencyConverter.Price * (discount / 100);
                    PriceCurrencyConverter ledgerSumCurConv = new PriceCurrencyConverter("", $"{lineTotal} {priceCurrencyConverter.CurrencyCode}");
                    ledgerSumCurConv.Convert(false);
                    dataTable.SetValue("16", rowNo, ledgerSumCurConv.ConvertedValue);

                }
            }
            catch (Exception)
            { }
        }
    }
}
