/*
 * Plain data holder for one unit of measure within a group; the constructor sets empty codes and
 * zero quantities. QuantitySplitter matches entries by Code and overwrites BaseQuantity with the
 * item's NumInBuy.
 */
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    internal class UnitOfMeasure
    {
        public int Entry { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public double Quantity { get; set; }
        public double BaseQuantity { get; set; }
        public bool IsDefault { get; set; }

        public UnitOfMeasure()
        {
            Entry = 0;
            Code = "";
            Name = "";
            Quantity = 0;
            BaseQuantity = 0;
            IsDefault = false;
        }
    }
}
