/*
 * Two plain holders for quantity data, with one parent record per document entry and child records
 * split into coproduct and scrap lists; no quantity is computed or checked here.
 */
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    /// <summary>
    /// Holds a document entry with its planned and summed quantities, plus separate lists of child
    /// quantity lines for coproducts and scraps.
    /// </summary>
    class ManufacturingOrderQuantityInfo
    {
        private int docEntry;
        private double plannedQuantity;
        private double summedQuantity;
        private List<ManufacturingOrderChildQuantityInfo> coproducts;
        private List<ManufacturingOrderChildQuantityInfo> scraps;

        public ManufacturingOrderQuantityInfo(int docEntry,double plannedQuantity,double summedQuantity)
        {
            this.docEntry = docEntry;
            this.plannedQuantity = plannedQuantity;
            this.summedQuantity = summedQuantity;
            // Both lists start empty, so callers can add children at once without a null check;
            // the setters below can still replace them with another list or null.
            this.coproducts = new List<ManufacturingOrderChildQuantityInfo>();
            this.scraps = new List<ManufacturingOrderChildQuantityInfo>();
        }

        public int DocEntry
        {
            get { return docEntry; }
            set { docEntry = value; }
        }
        public double PlannedQuantity
        {
            get { return plannedQuantity; }
            set { plannedQuantity = value; }
        }
        public double SummedQuantity
        {
            get { return summedQuantity; }
            set { summedQuantity = value; }
        }

        /// <summary>
        /// The getter returns the list itself, so items added through it change this object's
        /// contents directly.
        /// </summary>
        public List<ManufacturingOrderChildQuantityInfo> CoProducts
        {
            get { return coproducts; }
            set { coproducts = value; }
        }
        public List<ManufacturingOrderChildQuantityInfo> Scraps
        {
            get { return scraps; }
            set { scraps = value; }
        }
    }

    /// <summary>
    /// One child line: an item code and its line id, with a result quantity and a summed quantity
    /// kept side by side.
    /// </summary>
    class ManufacturingOrderChildQuantityInfo
    {
        private string itemCode;
        private int itemLineId;
        private double resultQuantity;
        private double summedQuantity;

        /// <summary>
        /// Values are stored as passed, with no check on sign, range or an empty item code.
        /// </summary>
        public ManufacturingOrderChildQuantityInfo(string itemCode, int itemLineId, double resultQuantity, double summedQuantity)
        {
            this.itemCode = itemCode;
            this.itemLineId = itemLineId;
            this.resultQuantity = resultQuantity;
            this.summedQuantity = summedQuantity;    
        }

        public string ItemCode
        {
            get { return itemCode; }
            set { itemCode = value; }
        }
        public int ItemLineId
        {
            get { return itemLineId; }
            set { itemLineId = value; }
        }
        public double ResultQuantity
        {
            get { return resultQuantity; }
            set { resultQuantity= value; }
        }
        public double SummedQuantity
        {
            get { return summedQuantity; }
            set { summedQuantity = value; }
        }

    }
}
