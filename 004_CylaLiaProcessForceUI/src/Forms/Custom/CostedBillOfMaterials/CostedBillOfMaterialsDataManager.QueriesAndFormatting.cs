/*
 * Holds the SQL text templates that look up item, co-product, scrap and final-product costs, and
 * formats numbers for display with the decimal places set in the company's administration
 * settings. Each query carries positional placeholders, and the WHERE clause shows what fills
 * them: item code, then revision code, then cost category code, then warehouse code, in whichever
 * subset that query uses. FormatStringNumeric picks a precision through GetAccuracy, which
 * dispatches to one of three getters that each read the connected company's admin info.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Logging;
using CylaLia.Core.UI.WinForm.Controls.DynamicControls;
using CylaLia.Core.Wrappers;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Database.Schema;
using CylaLia.ProcessForce.Exceptions;
using Newtonsoft.Json;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public partial class CostedBillOfMaterialsDataManager
    {
        #region Queries
        /// <summary>
        /// Reads overhead, material and resource totals from the warehouse-level cost rows,
        /// filtered by item, cost category and warehouse only, with no revision filter; the
        /// category placeholder sits in a plain literal without the N prefix the other placeholders
        /// use.
        /// </summary>
        private static string itemCostQuery = @"
                                        SELECT T0.U_ATLFixOH, T0.U_ATLVarOH, T0.U_ATLMaterial, T0.U_TCResources FROM [@DORBEFEN_ITC5] T0
	                                        JOIN [@DORBEFEN_OITC] T1 
	                                        ON T0.Code = T1.Code
                                        WHERE 
	                                        T1.U_ItemCode = N'{0}' 
	                                        AND
	                                        T1.U_CostCategoryCode = '{1}'
	                                        AND
	                                        T0.U_WhsCode = N'{2}'
                                        ";
        /// <summary>
        /// Returns per-warehouse item cost with fixed and variable overhead for one item revision
        /// in one cost category; its text, columns and filters are the same as scrapCostQuery.
        /// </summary>
        private static string coproductCostQuery = @"
                                            SELECT T2.U_ItemCost, T2.U_FixOH, T2.U_VarOH FROM [@DORBEFEN_OITC] T1
                                            JOIN [@DORBEFEN_ITC1] T2
                                            ON T2.Code = T1.Code
                                            WHERE 
                                            T1.U_ItemCode = N'{0}'
                                            AND
                                            T1.U_RevCode = N'{1}'
                                            AND
                                            T1.U_CostCategoryCode = N'{2}'
                                            AND
                                            T2.U_WhsCode = N'{3}'
                                            ";
        private static string scrapCostQuery = @"
                                        SELECT T2.U_ItemCost, T2.U_FixOH, T2.U_VarOH FROM [@DORBEFEN_OITC] T1
                                        JOIN [@DORBEFEN_ITC1] T2
                                        ON T2.Code = T1.Code
                                        WHERE 
                                        T1.U_ItemCode = N'{0}'
                                        AND
                                        T1.U_RevCode = N'{1}'
                                        AND
                                        T1.U_CostCategoryCode = N'{2}'
                                        AND
                                        T2.U_WhsCode = N'{3}'
                                        ";
        /// <summary>
        /// Reads subtotals and total rather than unit cost, using the same four filters as the
        /// co-product and scrap queries.
        /// </summary>
        private static string finalProductQuery = @"
                                            SELECT T2.U_FixOHSubTotal, T2.U_VarOHSubTotal, T2.U_Total FROM [@DORBEFEN_OITC] T1
                                            JOIN [@DORBEFEN_ITC1] T2
                                            ON
                                            T2.Code = T1.Code
                                            WHERE 
                                            T1.U_ItemCode = N'{0}'
                                            AND
                                            T1.U_RevCode = N'{1}'
                                            AND
                                            T1.U_CostCategoryCode = N'{2}'
                                            AND
                                            T2.U_WhsCode = N'{3}'
                                            ";

        /// <summary>
        /// Returns every column of the warehouse-level rows joined to their header, across all
        /// warehouses, since only item, revision and category are filtered.
        /// </summary>
        private static string billOfMaterialsTotalCosts = @"
                                                    SELECT * FROM [@DORBEFEN_ITC5] T0
                                                    JOIN [@DORBEFEN_OITC] T1
                                                    ON T1.Code = T0.Code
                                                    WHERE T1.U_ItemCode = N'{0}' AND
                                                    T1.U_RevCode = N'{1}' AND
                                                    T1.U_CostCategoryCode = N'{2}'
                                                   ";
        /// <summary>
        /// Fetches the item's inventory unit of measure; the quoted identifiers keep the column and
        /// table names exact.
        /// </summary>
        private static string itemUnitOfMeasureQuery = @"SELECT ""InvntryUom"" FROM ""OITM"" WHERE ""ItemCode"" = N'{0}'";
        #endregion

        /// <summary>
        /// A decimal or double zero becomes an empty string so zero cells show blank; other zero
        /// types, such as int, still format as digits.
        /// </summary>
        public static string FormatStringNumeric(dynamic value, AccuracyType accuracyType)
        {
            var valueType = value.GetType();
            if (valueType == typeof(decimal) && value == decimal.Zero)
                return string.Empty;
            if (valueType == typeof(double) && value == 0d)
                return string.Empty;
            var accuracy = GetAccuracy(accuracyType);
            // The call binds at run time to the value's own ToString(format, provider); for
            // example 12.5m with an accuracy of 2 gives "12.50", and the invariant culture always
            // uses a period as the decimal separator.
            return value.ToString($"F{accuracy}", System.Globalization.CultureInfo.InvariantCulture);

        }
        private static int GetAccuracy(AccuracyType accuracyType)
        {
            // An AccuracyType not matched below leaves this at 0, so the value prints with no
            // decimal places.
            int accuracy = 0;

            if (accuracyType == AccuracyType.TotalsAccuracy)
            {
                accuracy = GetTotalsAccuracy();
            }
            else if (accuracyType == AccuracyType.QuantitiesAccuracy)
            {
                accuracy = GetQuantitiesAccuracy();
            }
            else if (accuracyType == AccuracyType.PriceAccuracy)
            {
                accuracy = GetPriceAccuracy();
            }

            return accuracy;
        }

        private static int GetTotalsAccuracy()
        {
            // Each getter reads the admin info from the connected company on every call; nothing
            // is cached here, so a format request makes a fresh service call.
            return CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService().GetAdminInfo().TotalsAccuracy;
        }

        private static int GetQuantitiesAccuracy()
        {
            return CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService().GetAdminInfo().AccuracyofQuantities;
        }
        private static int GetPriceAccuracy()
        {
            return CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService().GetAdminInfo().PriceAccuracy;
        }
    }
}
