/*
 * Holds a price and its currency, starting at zero and an empty string.
 */
namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    internal class PriceListData
    {
        public double Price { get; set; }
        public string Currency { get; set; }

        public PriceListData()
        {
            Price = 0;
            Currency = "";
        }
    }
}
