using System.Collections.Generic;
using CylaLia.Core.DI.Database;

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
