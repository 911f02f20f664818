/*
 * Looks up master data for order recommendations: a unit of measure name, a business place name, a
 * single matching blanket agreement and a bill-of-materials total cost. Each method runs one query
 * in a using block and reads a field from the first row. When no row matches, it returns an empty
 * string, an empty BlanketAgreementData or zero. The methods share no state.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries.CostedBillOfMaterials;
using CylaLia.ProcessForce.API.Queries.MRP;
using System;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    internal partial class OrderRecommendationDataTransferer
    {

        public static string GetUnitOfMeasureName(string uomCode)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "OUOM";
            qm.SetSimpleResultFields(new string[] { "UomName" });
            qm.SetSimpleWhereFields(new string[] { "UomCode" });

            using (var rs = qm.ExecuteSimpleParameters("", new object[] { uomCode }))
            {
                // Unlike GetBusinessPlaceName, query errors here are not caught and reach the
                // caller.
                if (rs.RecordCount == 0) return "";
                else
                    return rs.Fields.Item("UomName").Value;
            }

        }

        public static string GetBusinessPlaceName(string id)
        {
            if (string.IsNullOrEmpty(id)) return "";
            // BPLId is queried as an integer, so a non-numeric id such as "A1" returns an empty
            // name before any query runs.
            int intId = 0;

            try
            {
                intId = Convert.ToInt32(id);
            }
            catch
            {
                return "";
            }
            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "OBPL";
                qm.SetSimpleResultFields(new string[] { "BPLName" });
                qm.SetSimpleWhereFields(new string[] { "BPLId" });

                using (var rs = qm.ExecuteSimpleParameters("", new object[] { intId }))
                {
                    if (rs.RecordCount == 0) return "";
                    else
                        return rs.Fields.Item("BPLName").Value;
                }
            }
            catch
            {
                return "";
            }
        }
        internal static BlanketAgreementData GetMatchingBlanketAgreementNo(string bpCode, DateTime dueDate, string itemCode, double quantity)
        {

            if (string.IsNullOrEmpty(bpCode)) return new BlanketAgreementData();
            if (string.IsNullOrEmpty(itemCode)) return new BlanketAgreementData();
            if (quantity <= 0) return new BlanketAgreementData();

            CTRecordset rs = new MRPBaseQueries().GetBlanketAgreements("", bpCode, dueDate, itemCode, quantity);
            using (rs)
            {
                int cnt = rs.RecordCount;
                // Zero or several matching agreements both yield an empty result, so no agreement
                // is chosen when more than one fits.
                if (cnt == 0 || cnt > 1) return new BlanketAgreementData();
                dynamic useDiscAnt = rs.Fields.Item("UseDiscnt").Value;

                BlanketAgreementData data = new BlanketAgreementData()
                {
                    Number = rs.Fields.Item("Number").Value.ToString(),
                    Price = rs.Fields.Item("UnitPrice").Value,
                    UseBlanketAgreementPrice = (useDiscAnt.ToString() == "Y")
                };
                return data;
            }


        }


        private double GetItemCostingPrice(string itemCode, string revisionCode, string whsCode)
        {
            // Any query or conversion error returns 0, the same as a missing row, so callers
            // cannot tell a zero cost from a failure.
            try
            {
                using (CTRecordset rs = new CostedBillOfMaterialsQueries().GetBOMTotalCosts("", itemCode, revisionCode, whsCode, "000"))
                {
                    if (rs.RecordCount == 0) return 0;
                    // If the field comes back as text, the invariant culture parses a value like
                    // "12.5" the same under any machine locale.
                    return Convert.ToDouble(rs.Fields.Item("U_TCTotal").Value, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch 
            {
                return 0;
            }
        }

    }
}
