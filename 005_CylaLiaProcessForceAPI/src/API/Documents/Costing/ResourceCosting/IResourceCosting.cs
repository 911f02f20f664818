/*
 * Declares the contract of a resource costing: a header keyed by Code that ties a resource
 * (U_RscCode) to a cost category, with two child collections of lines. Each collection is both its
 * current line, through its properties, and an enumeration of all its lines, which is how
 * ResourceCosting walks the cost lines. The overhead cost lines type their time, overhead type and
 * subtype with this namespace's enums, whose DatabaseValue codes are what the table stores.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting
{
    /// <summary>Resource costing (UDO DORBEFEN_RscCost, header DORBEFEN_ORCT).</summary>
    public partial interface IResourceCosting : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_RscCode { get; set; }
        string U_CostCategoryCode { get; set; }
        IResourceCostingCosts Costs { get; }
        IResourceCostingOverheadCosts OverheadCosts { get; }
    }

    /// <summary>Costs lines (table DORBEFEN_RCT1); as a collection, the current line.</summary>
    public interface IResourceCostingCosts : IUDOChildBean, IEnumerable<IResourceCostingCosts>
    {
        /// <summary>
        /// ResourceCosting fills this with QT, ST, RT or TT, one line each, when a costing with a
        /// resource has no cost lines.
        /// </summary>
        string U_CostType { get; set; }
        double U_HourRate { get; set; }
        double U_FixOH { get; set; }
        double U_FixOHPrct { get; set; }
        /// <summary>
        /// Derived from U_HourRate and U_FixOHPrct: an hour rate of 40 and 25 percent give 40 × 25
        /// / 100 = 10.
        /// </summary>
        double U_FixOHPrctCost { get; set; }
        double U_FixOHOther { get; set; }
        /// <summary>
        /// U_FixOH + U_FixOHOther + U_FixOHPrctCost; with 5, 3 and 10 this is 18.
        /// </summary>
        double U_FixOHSubTotal { get; set; }
        double U_VarOH { get; set; }
        double U_VarOHPrct { get; set; }
        double U_VarOHPrctCost { get; set; }
        double U_VarOHOther { get; set; }
        double U_VarOHSubTotal { get; set; }
        /// <summary>
        /// U_HourRate plus both subtotals; 40 + 18 + a variable subtotal of 7 gives 65.
        /// </summary>
        double U_Total { get; set; }
        string U_Remarks { get; set; }
    }

    /// <summary>OverheadCosts lines (table DORBEFEN_RCT2); as a collection, the current line.</summary>
    public interface IResourceCostingOverheadCosts : IUDOChildBean, IEnumerable<IResourceCostingOverheadCosts>
    {
        /// <summary>
        /// The enums are written with their full names because ItemCosting declares enums with the
        /// same names.
        /// </summary>
        CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting.ResourceTimeType U_ResourceTimeType { get; set; }
        string U_OverheadTypeCode { get; set; }
        string U_OverheadTypeName { get; set; }
        CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting.OverheadType U_OverheadType { get; set; }
        CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting.OverheadSubtype U_OverheadSubtype { get; set; }
        double U_Value { get; set; }
    }
}
