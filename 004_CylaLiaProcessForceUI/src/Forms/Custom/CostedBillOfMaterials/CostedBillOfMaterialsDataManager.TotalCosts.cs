/*
 * Reads a bill of materials' cost totals from a query recordset into a ProductCostsDto, and writes
 * such a DTO into a form's user data sources as formatted strings. GetBillOfMaterialsTotalCosts
 * queries by item code, revision, warehouse and cost category. It divides the grand total by the
 * BOM quantity for a per-unit figure and keeps the undivided total separately.
 * SetBillOfMaterialsTotalCosts then formats each figure for display.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Queries.CostedBillOfMaterials;
using Microsoft.CSharp.RuntimeBinder;
using SAPbouiCOM;

using CylaLia.ProcessForce.API.Tools;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using Newtonsoft.Json;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public partial class CostedBillOfMaterialsDataManager
    {
        #region Get BOM Totals
        public static ProductCostsDto GetBillOfMaterialsTotalCosts(IBillOfMaterial sourceUdo, string costCategory = "000")
        {
            // Declared outside the try so the finally block can release it; it stays null if the
            // query throws.
            CTRecordset rs = null;
            try
            {
                rs = new CostedBillOfMaterialsQueries().GetBOMTotalCosts(
                    string.Empty,
                    sourceUdo.U_ItemCode,
                    sourceUdo.U_Revision,
                    sourceUdo.U_WhsCode,
                    costCategory);

                ProductCostsDto productTotalCosts = new ProductCostsDto();
                // Only the current record's fields are read.
                productTotalCosts.TCMaterial = ItemUtils.GetDoublePrcesision(rs.Fields.Item("U_TCMaterial").Value);
                productTotalCosts.TCResources = ItemUtils.GetDoublePrcesision(rs.Fields.Item("U_TCResources").Value);
                productTotalCosts.TCFixedOH = ItemUtils.GetDoublePrcesision(rs.Fields.Item("U_TCFixOH").Value);
                productTotalCosts.TCVariableOH = ItemUtils.GetDoublePrcesision(rs.Fields.Item("U_TCVarOH").Value);
                dynamic tctotalValue = ItemUtils.GetDoublePrcesision(rs.Fields.Item("U_TCTotal").Value);
                // Per-unit total: a grand total of 250 with U_Quantity 10 gives 2.5.
                productTotalCosts.TCTotal = tctotalValue / sourceUdo.U_Quantity;
                // The undivided grand total is kept alongside the per-unit value.
                productTotalCosts.TotalValue = tctotalValue;
                return productTotalCosts;
            }
            finally
            {
                // Runs after the DTO is built and also when reading a field throws.
                if (rs != null)
                    rs.CleanMemory();
            }
        }
        #endregion

        #region Set BOM Totals

        internal static void SetBillOfMaterialsTotalCosts(Form form, ProductCostsDto productTotalCosts)
        {
            //Totals
            form.DataSources.UserDataSources.Item("TCMat").ValueEx = FormatStringNumeric(productTotalCosts.TCMaterial, AccuracyType.TotalsAccuracy);
            form.DataSources.UserDataSources.Item("TCRsc").ValueEx = FormatStringNumeric(productTotalCosts.TCResources, AccuracyType.TotalsAccuracy);
            form.DataSources.UserDataSources.Item("TCFixOH").ValueEx = FormatStringNumeric(productTotalCosts.TCFixedOH, AccuracyType.TotalsAccuracy);
            form.DataSources.UserDataSources.Item("TCVarOH").ValueEx = FormatStringNumeric(productTotalCosts.TCVariableOH, AccuracyType.TotalsAccuracy);
            // The per-unit total uses price accuracy, while the other figures use totals accuracy.
            form.DataSources.UserDataSources.Item("TCTotal").ValueEx = FormatStringNumeric(productTotalCosts.TCTotal, AccuracyType.PriceAccuracy);
            form.DataSources.UserDataSources.Item("Total").ValueEx = FormatStringNumeric(productTotalCosts.TotalValue, AccuracyType.TotalsAccuracy);
        }

        #endregion
    }
}
