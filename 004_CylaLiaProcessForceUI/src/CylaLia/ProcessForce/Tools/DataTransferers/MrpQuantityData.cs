/*
 * Holds a quantity in inventory units alongside one in purchasing units. The parameterless
 * constructor zeroes both, and the other stores the given values without any conversion.
 */
namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    class MrpQuantityData
    {
        public double InventoryUoMQuantity { get; set; }
        public double PurchasingUoMQuantity { get; set; }
        public MrpQuantityData()
        {
            InventoryUoMQuantity = 0;
            PurchasingUoMQuantity = 0;
        }
        public MrpQuantityData(double inventoryQty, double purchasingQty)
        {
            InventoryUoMQuantity = inventoryQty;
            PurchasingUoMQuantity = purchasingQty;
        }
    }
}
