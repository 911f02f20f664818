/*
 * Holds an item's purchase and inventory unit codes and names, its unit group id and a list of its
 * units. The constructor starts that list empty rather than null.
 */
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    class ItemUnitsData
    {
        public string ItemCode { get; set; }
        public string PurchaseUnitOfMeasureCode { get; set; }
        public string PurchaseUnitOfMeasureName { get; set; }
        public string InventoryUnitOfMeasureCode { get; set; }
        public string InventoryUnitOfMeasureName { get; set; }
        public List<UnitOfMeasure> UnitsOfMeasure { get; set; }
        public int UnitOfMeasureGroupId { get; set; }

        public ItemUnitsData()
        {
            UnitsOfMeasure= new List<UnitOfMeasure>(1);
        }
    }
}
