/*
 * Holds one row of cost category data as plain settable properties, all filled by a single
 * constructor call. Active and Default are kept as strings, so callers compare them against the
 * source's own text values.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Queries.CostingQueries;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostCategory
{
    class CostCategoryData
    {
        public int RowNo { get; set; }
        public string Code { get; set; }
        public string CostCode { get; set; }
        public string CostName { get; set; }
        public string Active { get; set; }
        public string Default { get; set; }
        public string PriceList { get; set; }

        /// <summary>
        /// Each argument is copied into its property with no conversion or checks, so null or empty
        /// strings pass straight through.
        /// </summary>
        public CostCategoryData(int rowNo, string code, string costCode, string costName, string isActive, string isDefault, string priceList)
        {
            RowNo = rowNo;
            Code = code;
            CostCode = costCode;
            CostName = costName;
            Active = isActive;
            Default = isDefault;
            PriceList = priceList;
        }
    }
}
