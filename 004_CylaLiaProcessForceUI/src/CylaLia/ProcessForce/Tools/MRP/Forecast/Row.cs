/*
 * Holds one forecast row: text fields for the item, revision, branch, warehouse and sales unit,
 * plus quantities keyed by date.
 */
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.Data.MRP
{
    class Row
    {
        internal string RowNo { get; set; }
        internal string ItemCode { get; set; }
        internal string ItemName { get; set; }
        internal string ItemGroup { get; set; }
        internal string RevisionCode { get; set; }
        internal string RevisionName { get; set; }
        internal string BranchCode { get; set; }
        internal string WarehouseCode { get; set; }
        internal string SalesUnitOfMeasure { get; set; }
        internal Dictionary<DateTime, double> Quantites { get; set; }

        /// <summary>
        /// Every text field starts as an empty string rather than null, and the quantity map starts
        /// empty, so callers can read or add to them without null checks.
        /// </summary>
        public Row()
        {
            this.RowNo = "";
            this.ItemCode = "";
            this.ItemName = "";
            this.ItemGroup = "";
            this.RevisionCode = "";
            this.RevisionName = "";
            this.BranchCode = "";
            this.WarehouseCode = "";
            this.SalesUnitOfMeasure = "";
            this.Quantites = new Dictionary<DateTime, double>(1);
        }
    }
}
