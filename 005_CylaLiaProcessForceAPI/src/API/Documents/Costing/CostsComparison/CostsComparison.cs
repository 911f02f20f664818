/*
 * Maps a costs comparison: a header row in DORBEFEN_OCMP with one registered child set,
 * ExampleBatchSizes, in DORBEFEN_CMP1. The header names the item, revision, cost category and
 * routing being compared; each example line holds a batch size with its description, a default
 * flag and the TC cost parts and total for that size. DS_BillOfMaterialsCode is not a column but a
 * look-up run on each read, so U_ItemCode and U_RevisionCode must be set before it is used.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Costing.CostsComparison
{
    /// <summary>
    /// The attribute lists six ObjectTypes values for this one class.
    /// </summary>
    [UDOObject(ObjectTypes.CostsComparison, ObjectTypes.CostComparison, ObjectTypes.Cost_Comparison, ObjectTypes.DORBEFEN_CostsComp, ObjectTypes.DORBEFEN_CostsComparison, ObjectTypes.DocumentCostsComparison)]
    public class CostsComparison : UDOBean, ICostsComparison
    {
        private readonly CostsComparisonExampleBatchSizes exampleBatchSizes;

        public CostsComparison(string token) : base(token)
        {
            exampleBatchSizes = RegisterChild(new CostsComparisonExampleBatchSizes(this), "ExampleBatchSizes");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_CostsComp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCMP"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevisionCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CostCategoryCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RoutingCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_UseFGBatchSize is a raw string here, not YesNoType.
        /// </summary>
        public string U_UseFGBatchSize { get { return Get<string>(); } set { Set(value); } }

        /// <summary>The key (Code) of the bill of materials of the compared item and revision; empty when it has none.</summary>
        public string DS_BillOfMaterialsCode
        {
            get
            {
                // Queries Code from @DORBEFEN_OBOM where U_ItemCode and U_Revision equal this
                // header's item and revision; for item "A" revision "R1" with no such row the
                // query yields null and ?? turns it into an empty string. Nothing is cached, so
                // each read costs one query.
                return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_OBOM", "Code",
                    new[] { "U_ItemCode", "U_Revision" }, new object[] { U_ItemCode, U_RevisionCode }) ?? string.Empty;
            }
        }

        public ICostsComparisonExampleBatchSizes ExampleBatchSizes
        {
            get { return exampleBatchSizes; }
        }
    }

    public class CostsComparisonExampleBatchSizes : ChildBeans<ICostsComparisonExampleBatchSizes>, ICostsComparisonExampleBatchSizes
    {
        public CostsComparisonExampleBatchSizes(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_CMP1"; }
        }

        /// <summary>
        /// U_IsDefault is stored as a string, not as YesNoType.
        /// </summary>
        public string U_IsDefault { get { return Get<string>(); } set { Set(value); } }
        public double U_BatchSize { get { return Get<double>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public double U_TCMaterial { get { return Get<double>(); } set { Set(value); } }
        public double U_TCResources { get { return Get<double>(); } set { Set(value); } }
        public double U_TCFixOH { get { return Get<double>(); } set { Set(value); } }
        public double U_TCVarOH { get { return Get<double>(); } set { Set(value); } }
        public double U_TCTotal { get { return Get<double>(); } set { Set(value); } }
    }
}
