/*
 * Looks up a vendor's special price for an item through an MRP query and rebuilds the price before
 * discount from the stored discounted price and discount percentage.
 */
using CylaLia.ProcessForce.API.Queries.MRP;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    internal class VendorSpecialPrice
    {
        public double Price { get; set; }

        public string CurrencyCode { get; set; }

        public double Discount { get; set; }
        public VendorSpecialPrice()
        {
            this.Price = 0;
            this.CurrencyCode = "";
            this.Discount = 0;
        }

        internal static VendorSpecialPrice GetVendorSpecialPrice(string token, string itemCode, string vendorCode)
        {
            using (var recordset = new MRPBaseQueries().GetSpecialPriceForMrpVendor(token, itemCode, vendorCode))
            {
                VendorSpecialPrice vendorSpecialPrice = new VendorSpecialPrice();
                // With no matching row, Price and Discount come back as -1 and CurrencyCode as
                // empty, so callers can tell a missing special price from a real zero.
                if (recordset.RecordCount == 0)
                {
                    vendorSpecialPrice.Price = -1;
                    vendorSpecialPrice.CurrencyCode = "";
                    vendorSpecialPrice.Discount = -1;
                    return vendorSpecialPrice;
                }
                vendorSpecialPrice.Discount = recordset.Fields.Item("Discount").Value;
                // Discount is read first because the price calculation needs it.
                vendorSpecialPrice.Price = GetPriceWithoutDiscount(recordset.Fields.Item("Price").Value, vendorSpecialPrice.Discount);
                vendorSpecialPrice.CurrencyCode = recordset.Fields.Item("Currency").Value;
                return vendorSpecialPrice;
            }
        }

        private static double GetPriceWithoutDiscount(dynamic priceAfterDiscount, double discount)
        {
            // Works in decimal, for example price 90 with discount 10 gives 100 * 90 / 90 = 100; a
            // discount of exactly 100 divides by zero and throws.
            return (double)(100 * (decimal)priceAfterDiscount / (100 - (decimal)discount));
        }
    }
}
