/*
 * Fills the pricing columns of one order-recommendation row, but only for purchase-type rows. The
 * price comes from the first source that applies, in this order: a matching blanket agreement, the
 * SAP-determined price when that setting is on, a vendor special price, then the business partner
 * price list. Each branch writes the unit price and discount, then derives the net price from the
 * discount. It also writes the net price and net price times quantity as strings formatted by
 * StaticPriceCurrencyConverter. Because every branch returns after writing, only one source's
 * values end up in the row.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    using System;
    using System.Text;
    using CylaLia.Core;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Tools.Converters;
    using CylaLia.ProcessForce.Tools.DataTransferers;
    using SAPbouiCOM;

    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads and writes the columns of row rowNo by their column ids, so rowNo must be a valid
        /// row of dataTable.
        /// </summary>
        private void SetUnitPriceForPurchaseDocuments(DataTable dataTable, int rowNo)
        {
            dynamic baseType = dataTable.GetValue("8", rowNo);
            // Only base types R, Q and P are priced; any other value returns with the row
            // unchanged.
            if (baseType != "R" && baseType != "Q" && baseType != "P")
            {
                return;
            }
            
            dynamic itemCode = dataTable.GetValue("7", rowNo);
            dynamic cardCode = dataTable.GetValue("12", rowNo);
            dynamic quantity = dataTable.GetValue("5", rowNo);
            dynamic documentDate = dataTable.GetValue("3", rowNo);
            // The blanket agreement type is used only by the SAP-determined price lookup further
            // down.
            int blanketAgreeementType = (dataTable.GetValue("1470002018", rowNo));

            // The lookup is keyed by partner, document date, item and quantity; its
            // UseBlanketAgreementPrice flag decides whether the first branch runs.
            BlanketAgreementData bad = OrderRecommendationDataTransferer.GetMatchingBlanketAgreementNo(cardCode, documentDate, itemCode, quantity);

            
            // Fetched before any branch runs, but only read when no blanket agreement applies and
            // the SAP-determined price is off.
            VendorSpecialPrice vsp = VendorSpecialPrice.GetVendorSpecialPrice("", itemCode, cardCode);

            if (bad.UseBlanketAgreementPrice)
            {
                // Only this branch writes an agreement number; every other path clears the column
                // to an empty string.
                dataTable.SetValue("1980002022", rowNo, bad.Number);
                dataTable.SetValue("10000023", rowNo, bad.Price);
                // Unlike the other branches, the price is converted here without a currency code
                // appended.
                var priceConv = StaticPriceCurrencyConverter.Convert("", bad.Price.ToString());
                // When a conversion fails, the target column keeps whatever value it already had.
                if (priceConv.Success)
                {
                    dataTable.SetValue("UnitPrice", rowNo, priceConv.ConvertedValue);
                }

                // This branch and the price-list fallback reuse the discount already in the row,
                // while the SAP and vendor branches overwrite it with their own.
                dynamic discount = dataTable.GetValue("10000025", rowNo);
                double baseValue = 0;
                // A discount of 100 or more gives a net price of 0; otherwise the net price is
                // price / 100 * (100 - discount), e.g. price 250 and discount 20 give 2.5 * 80 =
                // 200.
                if (discount >= 100)
                {
                    baseValue = 0;
                }
                else
                {
                    baseValue = (bad.Price / 100) * (100 - discount);
                }

                dataTable.SetValue("10", rowNo, baseValue);

                var afterDiscountConv = StaticPriceCurrencyConverter.Convert("", baseValue.ToString());
                if (afterDiscountConv.Success)
                {
                    dataTable.SetValue("AftDisCur", rowNo, afterDiscountConv.ConvertedValue);
                }

                // As in the other branches, the total column here receives the net price
                // multiplied by quantity, converted.
                var conv = StaticPriceCurrencyConverter.Convert("", (baseValue * quantity).ToString());
                if (conv.Success)
                {
                    dataTable.SetValue("16", rowNo, conv.ConvertedValue);
                }

                return;
            }

            // When this setting is off, the vendor special price is tried next, then the price
            // list.
            if (OrderRecommendationDataTransferer.UseSapDeterminedPrice())
            {
                dynamic spData = OrderRecommendationDataTransferer.GetSapDeterminedPrice(cardCode, itemCode, quantity, documentDate, blanketAgreeementType);
                dataTable.SetValue("1980002022", rowNo, "");
                dataTable.SetValue("10000023", rowNo, spData.Price);
                dataTable.SetValue("CurCode", rowNo, spData.CurrencyCode);

                var priceConv = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", spData.Price, spData.CurrencyCode));
                if (priceConv.Success)
                {
                    dataTable.SetValue("UnitPrice", rowNo, priceConv.ConvertedValue);
                }

                var discount = spData.Discount;
                double baseValue = 0;
                if (discount >= 100)
                {
                    baseValue = 0;
                }
                else
                {
                    baseValue = (spData.Price / 100) * (100 - discount);
                }

                // The looked-up discount is written back so the row shows the discount behind the
                // net price.
                dataTable.SetValue("10000025", rowNo, spData.Discount);
                dataTable.SetValue("10", rowNo, baseValue);

                var conv = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", baseValue, spData.CurrencyCode));
                if (conv.Success)
                {
                    dataTable.SetValue("AftDisCur", rowNo, conv.ConvertedValue);
                }

                string currencyCode = spData.CurrencyCode;
                double curCodeDelta = 1;

                // Only the total column is moved to local currency; unit and net price stay in the
                // looked-up currency. E.g. net 200, ratio 1.5 and quantity 4 give a total of 1200
                // in local currency.
                if (spData.CurrencyCode != OrderRecommendationDataTransferer.LocalCurrency)
                {
                    currencyCode = OrderRecommendationDataTransferer.LocalCurrency;
                    dynamic factor = OrderRecommendationDataTransferer.GetCurrencyRatio(spData.CurrencyCode, documentDate);
                    curCodeDelta = factor;
                }

                // The currency code is appended so the converter can format the amount in that
                // currency.
                var newPriceCon = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", baseValue * curCodeDelta * quantity, currencyCode));
                if (newPriceCon.Success)
                {
                    dataTable.SetValue("16", rowNo, newPriceCon.ConvertedValue);
                }

                return;
            }
            else
            {
                // A price of -1 means the vendor has no special price, so control falls through to
                // the price list.
                if (vsp.Price != -1)
                {
                    dataTable.SetValue("1980002022", rowNo, "");
                    dataTable.SetValue("10000023", rowNo, vsp.Price);
                    dataTable.SetValue("CurCode", rowNo, vsp.CurrencyCode);

                    var priceConv = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", vsp.Price, vsp.CurrencyCode));
                    if (priceConv.Success)
                    {
                        dataTable.SetValue("UnitPrice", rowNo, priceConv.ConvertedValue);
                    }

                    var discount = vsp.Discount;
                    double baseValue = 0;
                    if (discount >= 100)
                    {
                        baseValue = 0;
                    }
                    else
                    {
                        baseValue = (vsp.Price / 100) * (100 - discount);
                    }

                    dataTable.SetValue("10000025", rowNo, vsp.Discount);
                    dataTable.SetValue("10", rowNo, baseValue);

                    var conv = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", baseValue, vsp.CurrencyCode));
                    if (conv.Success)
                    {
                        dataTable.SetValue("AftDisCur", rowNo, conv.ConvertedValue);
                    }

                    var newPriceCon = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", baseValue * quantity, vsp.CurrencyCode));
                    if (newPriceCon.Success)
                    {
                        dataTable.SetValue("16", rowNo, newPriceCon.ConvertedValue);
                    }
                    
                    return;
                }
            }

            // Reached only when no blanket agreement price applies and either the SAP-determined
            // price is off or no vendor special price exists.
            dataTable.SetValue("1980002022", rowNo, "");
            // The price list lookup uses only partner and item, not quantity or date.
            PriceListData priceListData = OrderRecommendationDataTransferer.GetBusinessPartnerPrice(cardCode, itemCode);
            dataTable.SetValue("10000023", rowNo, priceListData.Price);
            dataTable.SetValue("CurCode", rowNo, priceListData.Currency);

            var pCon = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", priceListData.Price, priceListData.Currency));
            if (pCon.Success)
            {
                dataTable.SetValue("UnitPrice", rowNo, pCon.ConvertedValue);
            }

            dynamic localDiscount = dataTable.GetValue("10000025", rowNo);
            double localBaseValue = 0;
            // Same discount clamp as the other branches: 100 or more yields 0.
            if (localDiscount >= 100)
            {
                localBaseValue = 0;
            }
            else
            {
                localBaseValue = (priceListData.Price / 100) * (100 - localDiscount);
            }

            dataTable.SetValue("10", rowNo, localBaseValue);
            var btCon = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", localBaseValue, priceListData.Currency));
            if (btCon.Success)
            {
                dataTable.SetValue("AftDisCur", rowNo, btCon.ConvertedValue);
            }

            // Unlike the SAP branch, the total stays in the price list's own currency without any
            // exchange-rate factor.
            dynamic lastPrice = StaticPriceCurrencyConverter.Convert("", string.Format("{0} {1}", localBaseValue * quantity, priceListData.Currency));
            if (lastPrice.Success)
            {
                dataTable.SetValue("16", rowNo, lastPrice.ConvertedValue);
            }
        }
    }
}
