using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using System;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.API.Queries.MRP;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>Look-ups of an item's technology: bills of materials, operations, resources.</summary>
        public static partial class Technology
        {
            /// <summary>
            /// The code of the bill of materials of the item's revision (the item's default revision
            /// when none is given); null when there is none.
            /// </summary>
            public static string GetBomCode(string token, string itemCode, string revision)
            {
                if (string.IsNullOrEmpty(revision))
                {
                    revision = ItemDetails.GetDefaultRevision(token, itemCode).Code;
                }
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OBOM", "Code",
                    new[] { "U_ItemCode", "U_Revision" }, new object[] { itemCode, revision ?? string.Empty });
            }

            /// <summary>
            /// Whether the item has a bill of materials for the revision (its default revision when
            /// none is given), or, with anyRevision, for any of its revisions.
            /// </summary>
            public static bool BillOfMaterialExists(string token, string itemCode, string revision, bool anyRevision = false)
            {
                if (anyRevision)
                {
                    return !string.IsNullOrEmpty(QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OBOM", "Code", "U_ItemCode", itemCode));
                }
                return !string.IsNullOrEmpty(GetBomCode(token, itemCode, revision));
            }

            /// <summary>The key (Code) of the operation with the operation code given.</summary>
            public static string GetOperationCode(string token, string oprCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OOPR", "Code", "U_OprCode", oprCode);
            }

            public static string GetOperationName(string token, string oprCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OOPR", "U_OprName", "U_OprCode", oprCode);
            }

            /// <summary>The key (Code) of the resource with the resource code given.</summary>
            public static string GetResourceCode(string token, string rscCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORSC", "Code", "U_RscCode", rscCode);
            }

            public static string GetResourceName(string token, string rscCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORSC", "U_RscName", "U_RscCode", rscCode);
            }

            /// <summary>The key (Code) of the routing with the routing code given.</summary>
            public static string GetRoutingCode(string token, string rtgCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORTG", "Code", "U_RtgCode", rtgCode);
            }

            /// <summary>The key (Code) of the resource group with the group code given.</summary>
            public static string GetResourceGroupCode(string token, string rscGrpCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORGR", "Code", "U_RscGrpCode", rscGrpCode);
            }

            public static string GetOperationPropertyName(string token, string prpCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OPRO", "U_OprPrpName", "U_OprPrpCode", prpCode);
            }

            public static string GetResourcePropertyName(string token, string prpCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OPRR", "U_RscPrpName", "U_RscPrpCode", prpCode);
            }

            /// <summary>The name of the wordbook entry with the word code given.</summary>
            public static string GetWordName(string token, string wordCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OWRD", "U_WordName", "U_WordCode", wordCode);
            }

            public static string GetRoutingName(string token, string rtgCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORTG", "U_RtgName", "U_RtgCode", rtgCode);
            }

            public static string GetResourceGroupName(string token, string rscGrpCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORGR", "U_RscGrpName", "U_RscGrpCode", rscGrpCode);
            }

            /// <summary>The key (Code) of the resource property with the property code given.</summary>
            public static string GetResourcePropertyCode(string token, string prpCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OPRR", "Code", "U_RscPrpCode", prpCode);
            }

            /// <summary>The key (Code) of the operation property with the property code given.</summary>
            public static string GetOperationPropertyCode(string token, string prpCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OPRO", "Code", "U_OprPrpCode", prpCode);
            }

            /// <summary>The bills of materials of the item (their Code), one a record; none when it has none.</summary>
            public static CTRecordset GetBillOfMaterialCode(string token, string itemCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"Code\" FROM \"@DORBEFEN_OBOM\" T0 WHERE T0.\"U_ItemCode\" = @p0 ORDER BY T0.\"Code\"", itemCode);
                return rs;
            }
        }

        /// <summary>Look-ups of an item's item details: its revisions.</summary>
        public static partial class ItemDetails
        {
            /// <summary>The key (Code) of the item's item details; null when it has none.</summary>
            public static string GetItemDetailCode(string token, string itemCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OIDT", "Code", "U_ItemCode", itemCode);
            }

            /// <summary>The item's default revision (code and description); empty when it has none.</summary>
            public static CodeDescriptionContainer GetDefaultRevision(string token, string itemCode)
            {
                using (CTRecordset rs = Queries.Query.ItemDetailsQueries.GetDefaultRevision(token, itemCode))
                {
                    if (rs.RecordCount == 0)
                    {
                        return new CodeDescriptionContainer(string.Empty, string.Empty);
                    }
                    return new CodeDescriptionContainer(System.Convert.ToString(rs.Fields.Item(0).Value), System.Convert.ToString(rs.Fields.Item(1).Value));
                }
            }

            /// <summary>The code of the item's default revision; its description in description.</summary>
            public static string GetDefaultRevisionForItem(string token, string itemCode, out string description)
            {
                CodeDescriptionContainer revision = GetDefaultRevision(token, itemCode);
                description = revision.Description;
                return revision.Code;
            }

            public static string GetRevisionName(string token, string itemCode, string revisionCode)
            {
                using (CTRecordset rs = QueryManager.CreateRecordset(token))
                {
                    rs.DoQuery(
                        "SELECT T1.\"U_Description\" FROM \"@DORBEFEN_OIDT\" T0 " +
                        "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                        "WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_Code\" = @p1", itemCode, revisionCode);
                    return rs.RecordCount == 0 ? string.Empty : System.Convert.ToString(rs.Fields.Item(0).Value);
                }
            }

            /// <summary>The item's revisions: code to description, in line order.</summary>
            public static Dictionary<string, string> GetListOfRevisonsForItem(string token, string itemCode)
            {
                var revisions = new Dictionary<string, string>();
                using (CTRecordset rs = QueryManager.CreateRecordset(token))
                {
                    rs.DoQuery(
                        "SELECT T1.\"U_Code\", T1.\"U_Description\" FROM \"@DORBEFEN_OIDT\" T0 " +
                        "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                        "WHERE T0.\"U_ItemCode\" = @p0 ORDER BY T1.\"LineId\"", itemCode);
                    while (!rs.EoF)
                    {
                        string code = System.Convert.ToString(rs.Fields.Item(0).Value);
                        if (!revisions.ContainsKey(code))
                        {
                            revisions.Add(code, System.Convert.ToString(rs.Fields.Item(1).Value));
                        }
                        rs.MoveNext();
                    }
                }
                return revisions;
            }

            /// <summary>The key (Code) of the wordbook entry with the word code given.</summary>
            public static string GetWordCode(string token, string wordCode)
            {
                return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OWRD", "Code", "U_WordCode", wordCode);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The warehouse's name (OWHS WhsName); empty when there is no such warehouse.</summary>
        public static string GetWarehouseName(string token, string whsCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OWHS", "WhsName", "WhsCode", whsCode) ?? string.Empty;
        }

        public static partial class Technology
        {
            /// <summary>The code of the bill of materials of the item's revision, as GetBomCode with the company's token.</summary>
            public static string GetBomCode(string itemCode, string revCode)
            {
                return GetBomCode(string.Empty, itemCode, revCode);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The company's price lists (OPLN): each list's number with its name, by number.</summary>
        public static List<CodeDescriptionContainer> GetPriceLists(string token)
        {
            return CodesWithDescriptions(token, "SELECT \"ListNum\", \"ListName\" FROM \"OPLN\" ORDER BY \"ListNum\"");
        }

        /// <summary>The item groups (OITB): each group's number with its name, by number.</summary>
        public static List<CodeDescriptionContainer> GetItemGroups(string token)
        {
            return CodesWithDescriptions(token, "SELECT \"ItmsGrpCod\", \"ItmsGrpNam\" FROM \"OITB\" ORDER BY \"ItmsGrpCod\"");
        }

        /// <summary>The warehouses that are not drop-ship warehouses (OWHS): each code with its name, by code.</summary>
        public static List<CodeDescriptionContainer> GetNonDropShipWarehouses(string token)
        {
            return CodesWithDescriptions(token, "SELECT \"WhsCode\", \"WhsName\" FROM \"OWHS\" WHERE COALESCE(\"DropShip\", 'N') <> @p0 ORDER BY \"WhsCode\"", "Y");
        }

        /// <summary>The first column of each row as the code, the second as its description.</summary>
        private static List<CodeDescriptionContainer> CodesWithDescriptions(string token, string query, params object[] values)
        {
            var result = new List<CodeDescriptionContainer>();
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery(query, values);
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    result.Add(new CodeDescriptionContainer(rs.Fields.Item(0).Value.ToString(), rs.Fields.Item(1).Value.ToString()));
                    rs.MoveNext();
                }
            }
            return result;
        }
    }
}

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

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>True when the item (OITM) is no inventory item but a purchase item.</summary>
        public static bool IsNotStockAndPPurchaseItem(string token, string itemCode)
        {
            return !IsStockItem(token, itemCode)
                && QueryManager.ExecuteSimpleQuery<string>(token, "OITM", "PrchseItem", "ItemCode", itemCode) == "Y";
        }

        public static partial class Technology
        {
            /// <summary>The name of the operation input/output property with the property code given (@DORBEFEN_OIOP).</summary>
            public static string GetIOPropertyName(string token, string prpCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OIOP", "U_PrpName", "U_PrpCode", prpCode);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The name of the scrap reason with the code given (@DORBEFEN_OSCRS).</summary>
        public static string GetScrapReasonName(string token, string reasonCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OSCRS", "Name", "Code", reasonCode);
        }

        /// <summary>The name of the rework reason with the code given (@DORBEFEN_ORWRS).</summary>
        public static string GetReworkReasonName(string token, string reasonCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORWRS", "Name", "Code", reasonCode);
        }

        public static class SubContracting
        {
            /// <summary>The procurement document type of the general settings (@DORBEFEN_CONFIG.U_ProDocType, e.g. "PR").</summary>
            public static string GetProcurmentDocumentType(string token)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_CONFIG", "U_ProDocType");
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>
        /// The code of the additional batch details record of the item's batch, as the quality
        /// control tools find it (null when the batch has none).
        /// </summary>
        public static string GetAdditionalBatchDetailsTableCode(string token, string itemCode, string batch)
        {
            return QualityControlTools.GetAdditionalBatchDetailsCode(token, itemCode, batch);
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        public static partial class Technology
        {
            /// <summary>The issue method (U_IssueMthd) of the resource with the resource code given.</summary>
            public static string GetIssueMethod(string token, string rscCode)
            {
                return QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ORSC", "U_IssueMthd", "U_RscCode", rscCode);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        public static partial class Technology
        {
            /// <summary>
            /// The quantities of the orders to make for a quantity of the item (written from its
            /// callers: the sales order makes one order per quantity, the scheduling board takes the
            /// first): with split, by the minimum and maximum order quantity of the item's default
            /// revision, as the sales order's own splitter does (a zero limit is unset; a quantity or
            /// remainder under the minimum is raised to it; lots of at most the maximum), else the
            /// quantity as one. ignoreSemiSubordinated is passed on by the board from the
            /// configuration; nothing in the repo tells what it changes here.
            /// </summary>
            public static List<double> GetSubChildQty(string token, string itemCode, double quantity, bool ignoreSemiSubordinated = false, bool split = true)
            {
                var result = new List<double>();
                double min = 0, max = 0;
                if (split)
                {
                    using (var rs = new CTRecordset(token))
                    {
                        rs.DoQuery("SELECT T1.\"U_MinOrderQty\", T1.\"U_MaxOrderQty\" FROM \"@DORBEFEN_OIDT\" T0 " +
                            "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                            "WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_Default\" = 'Y'", itemCode);
                        if (rs.RecordCount > 0)
                        {
                            min = Convert.ToDouble(rs.Fields.Item(0).Value ?? 0);
                            max = Convert.ToDouble(rs.Fields.Item(1).Value ?? 0);
                        }
                    }
                }
                while (max > 0 && quantity > max)
                {
                    result.Add(max);
                    quantity -= max;
                }
                result.Add(Math.Max(quantity, min));
                return result;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        public static partial class ItemDetails
        {
            /// <summary>The word codes an item property may take (its lines in DORBEFEN_IPR1).</summary>
            public static List<string> GetListOfWordCodesForProperty(string token, string propertyCode)
            {
                var result = new List<string>();
                using (var rs = new QualityControlBaseQueries().GetReferenceCodes(token, GetItemDetailPropertyTableCode(token, propertyCode)))
                {
                    while (!rs.EoF)
                    {
                        result.Add(System.Convert.ToString(rs.Fields.Item(0).Value));
                        rs.MoveNext();
                    }
                }
                return result;
            }

            /// <summary>The key (Code) of the item property of the property code; null when there is none.</summary>
            public static string GetItemDetailPropertyCode(string token, string propertyCode)
            {
                return GetItemDetailPropertyTableCode(token, propertyCode);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        public static partial class Technology
        {
            /// <summary>Whether orders were made for the order given (their U_ParentMorDocEntry names it).</summary>
            public static bool ContainsChildMors(string company, int docEntry)
            {
                return QueryManager.ExecuteSimpleQuery<int>(company, "@DORBEFEN_OMOR", "DocEntry", "U_ParentMorDocEntry", docEntry) > 0;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The codes of the item's warehouses (OITW) that are not drop-ship warehouses, by code.</summary>
        public static List<string> GetItemNonDropShipWarehouses(string token, string itemCode)
        {
            return CodesWithDescriptions(token, "SELECT T0.\"WhsCode\", T1.\"WhsName\" FROM \"OITW\" T0 INNER JOIN \"OWHS\" T1 ON T1.\"WhsCode\" = T0.\"WhsCode\" " +
                "WHERE T0.\"ItemCode\" = @p0 AND COALESCE(T1.\"DropShip\", 'N') <> @p1 ORDER BY T0.\"WhsCode\"", itemCode, "Y").Select(w => w.Code).ToList();
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The item's default warehouse (the framework's look-up), for the QC test's resource lines.</summary>
        public static string GetDefaultWarehouseForItem(string token, string itemCode)
        {
            return CylaLia.Core.DI.Tools.ItemUtils.GetDefaultWarehouseForItem(token, itemCode);
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The key (Code) of the item revision's item costing in the cost category; empty when it has none.</summary>
        public static string GetItemCostingCode(string token, string itemCode, string revisionCode, string costCategoryCode)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OITC\" WHERE \"U_ItemCode\" = @p0 AND \"U_RevCode\" = @p1 AND \"U_CostCategoryCode\" = @p2 ORDER BY \"Code\"",
                    itemCode, revisionCode ?? string.Empty, costCategoryCode);
                return rs.RecordCount == 0 ? string.Empty : System.Convert.ToString(rs.Fields.Item(0).Value);
            }
        }

        public static partial class Technology
        {
            /// <summary>The item and revision of the bill of materials' header; empty when there is no such bill.</summary>
            public static void GetBomHeaderItemInfo(string token, string billOfMaterialsCode, out string itemCode, out string revisionCode)
            {
                itemCode = string.Empty;
                revisionCode = string.Empty;
                using (CTRecordset rs = QueryManager.CreateRecordset(token))
                {
                    rs.DoQuery("SELECT \"U_ItemCode\", \"U_Revision\" FROM \"@DORBEFEN_OBOM\" WHERE \"Code\" = @p0", billOfMaterialsCode);
                    if (rs.RecordCount > 0)
                    {
                        itemCode = System.Convert.ToString(rs.Fields.Item(0).Value);
                        revisionCode = System.Convert.ToString(rs.Fields.Item(1).Value);
                    }
                }
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>
        /// The code of the item's bill of materials that MRP uses: the bill of its revision marked default for
        /// MRP in the item details (the MRP query of that name); empty when there is none.
        /// </summary>
        public static string GetDefaultBOMForMrp(string token, string itemCode)
        {
            using (CTRecordset rs = new MRPBaseQueries().GetDefaultForMrpBillOfMaterialsCode(token, itemCode))
            {
                return rs.RecordCount == 0 ? string.Empty : Convert.ToString(rs.Fields.Item("BomCode").Value);
            }
        }
    }
}

// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the sales order's
// right-click handler (004 SalesOrderContextMenuEventHandler.MenuEvents).
namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The minimum and maximum order quantity and the order multiple of the item's default revision (left as given when it has none).</summary>
        public static void GetMinMaxQty(string token, string itemCode, ref double minOrderQty, ref double maxOrderQty, ref double orderMultiple)
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT T1.\"U_MinOrderQty\", T1.\"U_MaxOrderQty\", T1.\"U_OrderMultiple\" FROM \"@DORBEFEN_OIDT\" T0 " +
                    "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_Default\" = 'Y'", itemCode);
                if (rs.RecordCount == 0)
                    return;
                minOrderQty = Convert.ToDouble(rs.Fields.Item(0).Value ?? 0);
                maxOrderQty = Convert.ToDouble(rs.Fields.Item(1).Value ?? 0);
                orderMultiple = Convert.ToDouble(rs.Fields.Item(2).Value ?? 0);
            }
        }

        public static partial class Technology
        {
            /// <summary>The top order above the one given, following each order's parent order (U_ParentMorDocEntry); 0 when no order has that DocEntry.</summary>
            public static int GetFirstMor(string token, int docEntry)
            {
                if (QueryManager.ExecuteSimpleQuery<int>(token, "@DORBEFEN_OMOR", "DocEntry", "DocEntry", docEntry) == 0)
                    return 0;
                var seen = new HashSet<int> { docEntry };
                int parent;
                while ((parent = QueryManager.ExecuteSimpleQuery<int>(token, "@DORBEFEN_OMOR", "U_ParentMorDocEntry", "DocEntry", docEntry)) > 0 && seen.Add(parent))
                    docEntry = parent;
                return docEntry;
            }

            /// <summary>
            /// The tree of the order given (a judgement: the order itself, then every order below it by
            /// U_ParentMorDocEntry, level by level), so that the tree stands in for the order; empty when no order has that DocEntry.
            /// </summary>
            public static List<int> GetChildMors(string token, int docEntry)
            {
                var tree = new List<int>();
                if (QueryManager.ExecuteSimpleQuery<int>(token, "@DORBEFEN_OMOR", "DocEntry", "DocEntry", docEntry) == 0)
                    return tree;
                tree.Add(docEntry);
                for (int i = 0; i < tree.Count; i++)
                {
                    using (var rs = new CTRecordset(token))
                    {
                        rs.DoQuery("SELECT \"DocEntry\" FROM \"@DORBEFEN_OMOR\" WHERE \"U_ParentMorDocEntry\" = @p0 ORDER BY \"DocEntry\"", tree[i]);
                        for (int j = 0; j < rs.RecordCount; j++, rs.MoveNext())
                        {
                            int child = Convert.ToInt32(rs.Fields.Item(0).Value);
                            if (!tree.Contains(child))
                                tree.Add(child);
                        }
                    }
                }
                return tree;
            }
        }
    }
}
