/*
 * Declares the costs comparison header and its example batch size lines; every header member is
 * settable except two, the bill of materials code and the line collection.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Costing.CostsComparison
{
    /// <summary>Costs comparison (UDO DORBEFEN_CostsComp, header DORBEFEN_OCMP).</summary>
    public interface ICostsComparison : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ItemCode { get; set; }
        string U_RevisionCode { get; set; }
        string U_CostCategoryCode { get; set; }
        string U_RoutingCode { get; set; }
        string U_UseFGBatchSize { get; set; }
        /// <summary>
        /// Get-only: the implementation looks it up from the item and revision columns.
        /// </summary>
        string DS_BillOfMaterialsCode { get; }
        ICostsComparisonExampleBatchSizes ExampleBatchSizes { get; }
    }

    /// <summary>ExampleBatchSizes lines (table DORBEFEN_CMP1); as a collection, the current line.</summary>
    public interface ICostsComparisonExampleBatchSizes : IUDOChildBean, IEnumerable<ICostsComparisonExampleBatchSizes>
    {
        string U_IsDefault { get; set; }
        /// <summary>
        /// U_BatchSize is a double, and its costs sit in TC fields only, with no ATL, LL or CA
        /// groups.
        /// </summary>
        double U_BatchSize { get; set; }
        string U_Description { get; set; }
        double U_TCMaterial { get; set; }
        double U_TCResources { get; set; }
        double U_TCFixOH { get; set; }
        double U_TCVarOH { get; set; }
        double U_TCTotal { get; set; }
    }
}
