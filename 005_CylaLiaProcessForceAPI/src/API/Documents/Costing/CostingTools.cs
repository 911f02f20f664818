using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.Costing
{
    /// <summary>Costing look-ups shared by the costing screens.</summary>
    public static partial class CostingTools
    {
        private const string CostCategoryTable = "@DORBEFEN_OCCT";

        /// <summary>Code and name of each cost category the users added; the default category "000"
        /// is not among them (the callers add it themselves).</summary>
        public static List<Tuple<string, string>> GetCustomCostCategoriesWithNames(string token = "")
        {
            var categories = new List<Tuple<string, string>>();
            using (var recordset = new CTRecordset(token))
            {
                recordset.DoQuery("SELECT \"U_CostCode\", \"U_CostName\" FROM \"" + CostCategoryTable + "\" WHERE \"U_CostCode\" <> @p0 ORDER BY \"U_CostCode\"", "000");
                while (!recordset.EoF)
                {
                    categories.Add(Tuple.Create(Convert.ToString(recordset.Fields.Item("U_CostCode").Value), Convert.ToString(recordset.Fields.Item("U_CostName").Value)));
                    recordset.MoveNext();
                }
            }
            return categories;
        }

        /// <summary>Whether the company keeps an item's cost per warehouse (its PriceSys setting "Y").</summary>
        public static bool GetIsItemCostManagedPerWarehouse(string token = "")
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OADM", "PriceSys") == "Y";
        }

        /// <summary>Whether the routing is the default routing of the bill of materials (its routing line
        /// marked U_IsDefault "Y").</summary>
        public static bool CheckBomDefaultRouting(string token, string bomCode, string routingCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_BOM11", "U_IsDefault",
                new[] { "Code", "U_RtgCode" }, new object[] { bomCode, routingCode }) == "Y";
        }

        /// <summary>The revision codes of the item (its item details' revisions).</summary>
        public static List<string> GetItemRevisions(string token, string itemCode)
        {
            return new List<string>(CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetListOfRevisonsForItem(token, itemCode).Keys);
        }

        /// <summary>The keys (Code) of every cost category stored.</summary>
        public static List<string> GetCostCategoryTableCodes(string token = "")
        {
            var codes = new List<string>();
            var manager = new QueryManager { SimpleTableName = CostCategoryTable };
            manager.SetSimpleResultFields("Code");
            using (CTRecordset recordset = manager.ExecuteSimpleParameters(token))
            {
                while (!recordset.EoF)
                {
                    codes.Add(Convert.ToString(recordset.Fields.Item("Code").Value));
                    recordset.MoveNext();
                }
            }
            return codes;
        }
    }
}
