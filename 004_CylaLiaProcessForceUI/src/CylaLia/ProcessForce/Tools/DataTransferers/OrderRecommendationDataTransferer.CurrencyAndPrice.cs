/*
 * Looks up currency exchange rates and SAP-determined item prices through SAP Business One DI API
 * objects, returning neutral values (a ratio of 1 or an empty VendorSpecialPrice) instead of
 * throwing when a lookup fails. Each method lazily creates a shared static handle (SapBridge or
 * SapService) from the connected company on first use and reuses it afterwards.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Models.Connections;
using CylaLia.ProcessForce.Models.Orders.Recommendations;
using CylaLia.ProcessForce.Models.Orders.Reservations;
using CylaLia.ProcessForce.Orders;
using SAPbobsCOM;
using System;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    internal partial class OrderRecommendationDataTransferer
    {
        public static double GetCurrencyRatio(string currency, DateTime date)
        {
            // The bridge object is created once and then kept for later calls.
            if (SapBridge == null)
            {
                SapBridge = (SBObob)ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.BoBridge);
            }
            try
            {
                // The nested try/finally blocks release the field, the fields collection and then
                // the recordset, and the value is read before they are released.
                Recordset rs = SapBridge.GetCurrencyRate(currency, date);
                try
                {
                    // No rate row for this currency and date gives a ratio of 1.
                    if (rs.RecordCount == 0)
                        return 1;

                    Fields fields = rs.Fields;
                    Field f = fields.Item(0);
                    try
                    {
                        return f.Value;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(f);
                        Memory.ReleaseComObject(fields);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rs);
                }
            }
            catch (Exception)
            {
                // Any failure, including one while creating the bridge, also gives 1.
                return 1;
            }
        }
        public static VendorSpecialPrice GetSapDeterminedPrice(string bpCode, string itemCode, double quantity, DateTime date, int uom = -1)
        {
            // Without a partner or item code, SAP is not queried and an empty price is returned.
            if (string.IsNullOrEmpty(bpCode) || string.IsNullOrEmpty(itemCode))
                return new VendorSpecialPrice();

            if (SapService == null)
                SapService = ConnectionHolder.GetCompany().GetCompanyService();

            try
            {
                ItemPriceParams itemPriceParams = (ItemPriceParams)SapService.GetDataInterface(CompanyServiceDataInterfaces.csdiItemPriceParams);
                itemPriceParams.CardCode = bpCode;
                itemPriceParams.ItemCode = itemCode;
                itemPriceParams.UoMQuantity = quantity;
                itemPriceParams.Date = date;
                // The default uom of -1 leaves UoMEntry unset.
                if (uom != -1)
                    itemPriceParams.UoMEntry = uom;

                var price = SapService.GetItemPrice(itemPriceParams);
                return new VendorSpecialPrice { Price = price.Price, CurrencyCode = price.Currency, Discount = price.Discount };
            }
            catch (Exception)
            {
                // A failed lookup gives the same empty result as missing codes.
                return new VendorSpecialPrice();
            }
        }
    }
}
