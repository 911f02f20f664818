using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting
{
    public partial interface IResourceCosting
    {
        /// <summary>The key (Code) of the resource's master data record (@DORBEFEN_ORSC of U_RscCode).</summary>
        string DS_ResourceTableCode { get; }

        /// <summary>The key (Code) of the cost category's record (@DORBEFEN_OCCT of U_CostCategoryCode).</summary>
        string DS_CostCategoryTableCode { get; }
    }

    public partial class ResourceCosting
    {
        // The screen's record search joins the resource and the cost category the same way:
        // U_RscCode of the resource, U_CostCode of the cost category.
        public string DS_ResourceTableCode
        {
            get { return string.IsNullOrEmpty(U_RscCode) ? string.Empty : Tools.ItemUtils.Technology.GetResourceCode(Token, U_RscCode) ?? string.Empty; }
        }

        public string DS_CostCategoryTableCode
        {
            get { return string.IsNullOrEmpty(U_CostCategoryCode) ? string.Empty : QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_OCCT", "Code", "U_CostCode", U_CostCategoryCode) ?? string.Empty; }
        }
    }
}
