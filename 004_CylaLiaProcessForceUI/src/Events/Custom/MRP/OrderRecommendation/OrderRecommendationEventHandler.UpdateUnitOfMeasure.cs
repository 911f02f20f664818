/*
 * Recalculates one row of an order recommendation data table after its unit of measure changes. It
 * loads the row's unit-of-measure group, caching it in UnitGroupData between calls, and picks a
 * unit from it. It writes the unit's entry, code, name and converted quantity back to the row,
 * then asks the user whether to update the price. On yes, a default unit hands off to the
 * production-order and purchase-document price setters. Otherwise the price comes either from a
 * SAP-determined price with its discount and currency rate, or from a unit price query combined
 * with the row's existing discount.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.API.Tools.Converters;
using CylaLia.ProcessForce.Tools.DataTransferers;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        private void UpdateUnitOfMeasure(DataTable recData, int rowNo)
        {
            var unitGroup = recData.GetValue("DefUnitGrp", rowNo).ToString();
            // The group is retrieved again only when the cached group differs, so repeated edits
            // on rows sharing a group reuse one retrieval.
            if (UnitGroupData == null || UnitGroupData.GroupId != unitGroup)
            {
                UnitGroupData = new UnitOfMeasureGroup("", unitGroup);
                UnitGroupData.Retrieve();
            }

            // A group of "-1" is treated as manual: the first unit of the group is used, and the
            // row's unit code and name are cleared.
            bool manual = unitGroup == "-1";
            string uomCode = recData.GetValue("1470002016", rowNo);

            // With a non-manual group and an empty unit code, the row is left untouched.
            if (manual || !string.IsNullOrEmpty(uomCode))
            {
                // In manual mode the predicate is always true, so the first unit is taken;
                // otherwise the first unit whose code matches is taken. If no unit is found,
                // nothing below runs.
                var uom = UnitGroupData.UnitOfMeasures
                    .Where(x => manual||x.Code == uomCode)
                    .FirstOrDefault();

                if (uom != null)
                {
                    recData.SetValue("1470002018", rowNo, uom.Entry);
                    recData.SetValue("1470002016", rowNo, manual?"": uom.Code);
                    recData.SetValue("4", rowNo, manual?"": uom.Name);
                    if (!manual)
                    {
                        // The quantity in the new unit is the base quantity divided by the unit's
                        // base quantity; for example, a base quantity of 24 with a unit base
                        // quantity of 12 gives 2.
                        double uomQty = (double)recData.GetValue("BaseUomQty", rowNo) / uom.BaseQuantity;
                        recData.SetValue("18", rowNo, uom.BaseQuantity);
                        recData.SetValue("5", rowNo, uomQty);
                    }
                    // The unit fields are already written at this point, so answering No keeps the
                    // new unit and quantity but leaves every price column as it was.
                    var result = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_OrderRecommendation_DoYouWantToUpdateUoMPrice"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"));
                    if (result == 1)
                    {
                        // For the default unit, pricing is left to the shared setters, and the
                        // early return skips both pricing paths below.
                        if (uom.IsDefault)
                        {
                            SetUnitPriceForProductionOrder(recData, rowNo);
                            SetUnitPriceForPurchaseDocuments(recData, rowNo);

                            return; 
                        }

                        var itemNo = recData.GetValue("7", rowNo);
                        var cardCode = recData.GetValue("12", rowNo);
                        var qty = recData.GetValue("5", rowNo);
                        var dueDate = recData.GetValue("3", rowNo);

                        // This reads back the entry written above, which is passed to the SAP
                        // price lookup.
                        int uomEntry = recData.GetValue("1470002018", rowNo);

                        if (OrderRecommendationDataTransferer.UseSapDeterminedPrice())
                        {
                            var sapPrice = OrderRecommendationDataTransferer.GetSapDeterminedPrice(cardCode, itemNo, qty, dueDate, uomEntry);

                            recData.SetValue("1980002022", rowNo, "");

                            recData.SetValue("10000023", rowNo, sapPrice.Price);
                            recData.SetValue("CurCode", rowNo, sapPrice.CurrencyCode);

                            // Price and currency are joined as "price currency" for the converter.
                            // UnitPrice is written only when conversion succeeds; otherwise the
                            // previous value stays.
                            var unitPrice = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", sapPrice.Price, sapPrice.CurrencyCode));
                            if (unitPrice.Success)
                                recData.SetValue("UnitPrice", rowNo, unitPrice.ConvertedValue);

                            var discount = sapPrice.Discount;
                            var priceAfterDiscount = 0d;
                            // A discount of 100 or more gives a price of zero. Otherwise, for
                            // example, a price of 50 with a 20 percent discount gives 50 / 100 *
                            // 80 = 40.
                            if (discount >= 100)
                            {
                                priceAfterDiscount = 0d;
                            }
                            else
                            {
                                priceAfterDiscount = (double)(sapPrice.Price / 100 * (100 - discount));
                            }

                            recData.SetValue("10000025", rowNo, sapPrice.Discount);
                            recData.SetValue("10", rowNo, priceAfterDiscount);

                            var afterDiscountPrice = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", priceAfterDiscount, sapPrice.CurrencyCode));
                            if (afterDiscountPrice.Success)
                                recData.SetValue("AftDisCur", rowNo, afterDiscountPrice.ConvertedValue);

                            string currency = sapPrice.CurrencyCode;
                            var currencyRatio = 1.0;
                            // The total is shown in local currency. When the price currency
                            // differs, the rate for the due date is applied; for example, 40 * 1.1
                            // * 5 = 220.
                            if (sapPrice.CurrencyCode != OrderRecommendationDataTransferer.LocalCurrency)
                            {
                                currency = OrderRecommendationDataTransferer.LocalCurrency;
                                currencyRatio = (double)OrderRecommendationDataTransferer.GetCurrencyRatio(sapPrice.CurrencyCode, dueDate);
                            }

                            var totalPrice = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", priceAfterDiscount * currencyRatio * qty, currency));
                            if (totalPrice.Success)
                                recData.SetValue("16", rowNo, totalPrice.ConvertedValue);
                        }
                        else
                        {
                            var uomQuery = new MRPBaseQueries();

                            // The price is looked up with the unit code read from the row at the
                            // start, not with the chosen unit's code.
                            var uomPrice = uomQuery.GetUoMPrice("", itemNo, uomCode);
                            recData.SetValue("10000023", rowNo, uomPrice);

                            PriceConversionData conversionData = StaticPriceCurrencyConverter.Convert("", uomPrice.ToString());
                            if (conversionData.Success)
                                recData.SetValue("UnitPrice", rowNo, conversionData.ConvertedValue);
                            // CurCode is set even when the conversion fails.
                            recData.SetValue("CurCode", rowNo, conversionData.CurrencyCode);

                            // This path reuses the discount already on the row instead of fetching
                            // a new one.
                            var realDiscount = recData.GetValue("10000025", rowNo);
                            var basePricePlanned = 0d;
                            if (realDiscount >= 100)
                            {
                                basePricePlanned = 0d;
                            }
                            else
                            {
                                basePricePlanned = (double)(uomPrice / 100 * (100 - realDiscount));
                            }

                            recData.SetValue("10", rowNo, basePricePlanned);
                            var afterDiscountPrice = StaticPriceCurrencyConverter.Convert("", basePricePlanned.ToString());
                            if (afterDiscountPrice.Success)
                                recData.SetValue("AftDisCur", rowNo, afterDiscountPrice.ConvertedValue);

                            var quantity = recData.GetValue("5", rowNo);
                            // The total multiplies by the quantity now in column "5", which was
                            // recalculated above for non-manual units. No currency rate is applied
                            // on this path.
                            var totalPrice = StaticPriceCurrencyConverter.Convert("", (basePricePlanned * quantity).ToString());
                            if (totalPrice.Success)
                                recData.SetValue("16", rowNo, totalPrice.ConvertedValue);
                        }
                    }
                }
            }
        }
    }
}
