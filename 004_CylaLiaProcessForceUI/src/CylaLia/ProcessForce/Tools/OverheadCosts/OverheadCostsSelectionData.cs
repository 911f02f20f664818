/*
 * Groups one overhead-cost selection (item costing code, warehouse, overhead type and subtype),
 * set together by the constructor but still writable afterwards.
 */
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using System;

namespace CylaLia.ProcessForce.Tools.OverheadCosts
{
    internal class OverheadCostsSelectionData
    {
        public string ItemCostingCode { get; set; }
        public string Warehouse { get; set; }
        public OverheadType Type { get; set; }
        public OverheadSubtype Subtype { get; set; }

        /// <summary>
        /// Nothing is checked here, so null or empty codes pass through unchanged.
        /// </summary>
        public OverheadCostsSelectionData(string itemCostingCode, string warehouse, OverheadType type, OverheadSubtype subtype)
        {
            this.ItemCostingCode = itemCostingCode;
            this.Warehouse = warehouse;
            this.Type = type;
            this.Subtype = subtype;
        }

    }


}
