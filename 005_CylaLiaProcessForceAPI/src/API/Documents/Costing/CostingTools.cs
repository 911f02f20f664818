using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using System.Globalization;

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

namespace CylaLia.ProcessForce.API.Documents.Costing
{
    public static partial class CostingTools
    {
        /// <summary>Whether the item is a phantom item (its Phantom flag in the item master data).</summary>
        public static bool IsPhantom(string token, string itemCode)
        {
            return CylaLia.Core.DI.Tools.ItemUtils.IsPahntomItem(token, itemCode);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Costing
{
    public static partial class CostingTools
    {
        /// <summary>The item's cost as the item master keeps it: its warehouse's average price (OITW) when a
        /// warehouse is given, else the item's (OITM); 0 when there is none.</summary>
        public static double GetCostingPrice(string token, string itemCode, string warehouse)
        {
            object price = string.IsNullOrEmpty(warehouse)
                ? QueryManager.ExecuteSimpleQuery<object>(token, "OITM", "AvgPrice", "ItemCode", itemCode)
                : QueryManager.ExecuteSimpleQuery<object>(token, "OITW", "AvgPrice", new[] { "ItemCode", "WhsCode" }, new object[] { itemCode, warehouse });
            return price == null || price is DBNull ? 0.0 : Convert.ToDouble(price, CultureInfo.InvariantCulture);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.Costing
{
    public static partial class CostingTools
    {
        /// <summary>The code of the item's costing default revision (U_IsCostingDefault "Y"); null when it has none.</summary>
        public static string GetCostingDefaultItemRevision(string token, string itemCode)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT T1.\"U_Code\" FROM \"@DORBEFEN_OIDT\" T0 INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_IsCostingDefault\" = 'Y' ORDER BY T1.\"LineId\"", itemCode);
                return rs.RecordCount == 0 ? null : System.Convert.ToString(rs.Fields.Item("U_Code").Value);
            }
        }
    }
}
