using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>A value read from the database as a double (0 when empty).</summary>
        public static double GetDoublePrcesision(object value)
        {
            return CylaLia.Core.DI.Tools.ItemUtils.GetDoublePrcesision(value);
        }

        /// <summary>The description of the item's revision.</summary>
        public static string GetRevisionName(string itemCode, string revisionCode, string token = "")
        {
            return ItemDetails.GetRevisionName(token, itemCode, revisionCode);
        }

        /// <summary>The description of the item's revision among names read by GetRevisionNames.</summary>
        public static string GetRevisionName(IEnumerable<Tuple<string, string, string>> revisionNames, string itemCode, string revisionCode)
        {
            var name = revisionNames.FirstOrDefault(r => r.Item1 == itemCode && r.Item2 == revisionCode);
            return name == null ? string.Empty : name.Item3;
        }

        /// <summary>The descriptions of the item and revision pairs: item code, revision code, description.</summary>
        public static IEnumerable<Tuple<string, string, string>> GetRevisionNames(IEnumerable<Tuple<string, string>> itemRevisions, string token = "")
        {
            return itemRevisions.Select(r => Tuple.Create(r.Item1, r.Item2, ItemDetails.GetRevisionName(token, r.Item1, r.Item2))).ToList();
        }

        /// <summary>Whether the item has a default warehouse.</summary>
        public static bool CheckDefaultWarehouse(string token, string itemCode)
        {
            return !string.IsNullOrEmpty(CylaLia.Core.DI.Tools.ItemUtils.GetDefaultWarehouseForItem(token, itemCode));
        }

        /// <summary>The branch of the manufacturing order's warehouse.</summary>
        public static int GetMorBranchCode(string token, int docEntry)
        {
            string warehouse = QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OMOR", "U_Warehouse", "DocEntry", docEntry);
            return CylaLia.Core.DI.Tools.ItemUtils.GetBranchCode(token, warehouse);
        }

        /// <summary>Whether the item's revision is made from a bill of materials of its own.</summary>
        public static bool CheckRevisionUsability(string token, string itemCode, string revision)
        {
            return Technology.BillOfMaterialExists(token, itemCode, revision);
        }

        /// <summary>Whether the item is an inventory item.</summary>
        public static bool IsStockItem(string token, string itemCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OITM", "InvntItem", "ItemCode", itemCode) == "Y";
        }
    }
}
