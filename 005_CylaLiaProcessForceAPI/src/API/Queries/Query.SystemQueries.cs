using CylaLia.Core.DI.Database;
using System.Collections.Generic;
using System;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        // Used by the production area (the bill of materials of a client product tree).
        public static partial class SystemQueries
        {
            /// <summary>The bills of materials of the item (Code, first column), the first one first.</summary>
            public static CTRecordset GetFirstBOMToOpen(string token, string itemCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"Code\" FROM \"@DORBEFEN_OBOM\" T0 WHERE T0.\"U_ItemCode\" = @p0 ORDER BY T0.\"Code\"", itemCode);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The bills of materials (Code) that take the item's revision given as a component line;
            /// each once, by code.
            /// </summary>
            public static CTRecordset GetMatchingBomCodes(string token, string itemCode, string revision)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT DISTINCT T0.\"Code\" FROM \"@DORBEFEN_BOM1\" T0 WHERE T0.\"U_ItemCode\" = @p0 AND T0.\"U_Revision\" = @p1 ORDER BY T0.\"Code\"",
                    itemCode, revision);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The batch inheritance defaults, as the install action of the same name (BatchInherienceUpdate)
            /// sets them: item details and item groups whose two flags are both still empty inherit the
            /// status (and the group the queue); item details do not queue.
            /// </summary>
            public static void BatchInherienceUpdate(string token)
            {
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("UPDATE \"@DORBEFEN_OIDT\" SET \"U_InheritStatus\" = @p0, \"U_BatchQueue\" = @p1 WHERE \"U_InheritStatus\" IS NULL AND \"U_BatchQueue\" IS NULL", "Y", "N");
                    rs.DoQuery("UPDATE \"OITB\" SET \"U_InheritStatus\" = @p0, \"U_InheritQueue\" = @p0 WHERE \"U_InheritStatus\" IS NULL AND \"U_InheritQueue\" IS NULL", "Y");
                }
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The manufacturing order that the production order given (DocEntry) was made for (the
            /// production order's U_MnfOrdDocEntry): DocEntry, DocNum, U_ItemCode; no row when none.
            /// </summary>
            public static CTRecordset GetMORDataFromProductionOrder(string token, int productionOrderDocEntry)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T1.\"DocEntry\", T1.\"DocNum\", T1.\"U_ItemCode\" FROM \"OWOR\" T0 " +
                    "INNER JOIN \"@DORBEFEN_OMOR\" T1 ON T1.\"DocEntry\" = T0.\"U_MnfOrdDocEntry\" WHERE T0.\"DocEntry\" = @p0",
                    productionOrderDocEntry);
                return rs;
            }

            /// <summary>The stock of the item's batch (its number) per warehouse (OBTQ): warehouse code to quantity.</summary>
            public static Dictionary<string, double> GetBatchQuantity(string token, string itemCode, string batch)
            {
                return GetQuantityPerWarehouse(token,
                    "SELECT T0.\"WhsCode\", T0.\"Quantity\" FROM \"OBTQ\" T0 INNER JOIN \"OBTN\" T1 ON T1.\"ItemCode\" = T0.\"ItemCode\" AND T1.\"SysNumber\" = T0.\"SysNumber\" " +
                    "WHERE T0.\"ItemCode\" = @p0 AND T1.\"DistNumber\" = @p1", itemCode, batch);
            }

            /// <summary>The stock of the item's serial number (its system number) per warehouse (OSRQ): warehouse code to quantity.</summary>
            public static Dictionary<string, double> GetSerialNumberQuantity(string token, string itemCode, int sysNumber)
            {
                return GetQuantityPerWarehouse(token,
                    "SELECT \"WhsCode\", \"Quantity\" FROM \"OSRQ\" WHERE \"ItemCode\" = @p0 AND \"SysNumber\" = @p1", itemCode, sysNumber);
            }

            private static Dictionary<string, double> GetQuantityPerWarehouse(string token, string sql, params object[] values)
            {
                var result = new Dictionary<string, double>();
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery(sql, values);
                    while (!rs.EoF)
                    {
                        string whsCode = System.Convert.ToString(rs.Fields.Item("WhsCode").Value);
                        double quantity = System.Convert.ToDouble(rs.Fields.Item("Quantity").Value);
                        result[whsCode] = result.TryGetValue(whsCode, out double known) ? known + quantity : quantity;
                        rs.MoveNext();
                    }
                }
                return result;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The general settings' default batch and QC statuses of new batches (@DORBEFEN_CONFIG):
            /// U_SapDfBS and U_SapDfQCS for the client's receipt documents, U_PFDfBS and U_PFDfQCS for the
            /// add-on's. The settings are the company's: the second argument, which its caller passes
            /// empty, narrows nothing.
            /// </summary>
            public static CTRecordset GetGlobalBatchSettings(string token, string itemCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT \"U_SapDfBS\", \"U_SapDfQCS\", \"U_PFDfBS\", \"U_PFDfQCS\" FROM \"@DORBEFEN_CONFIG\"");
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The item's batch creation settings, one row (U_BatchCreate, U_GenBatchPoint): the item details'
            /// own (@DORBEFEN_OIDT) unless they inherit from the item group (U_InheritFromItmGrp), the item
            /// group's (OITB) unless they inherit from the general settings (U_InheritFromGenSet), else the
            /// general settings' (@DORBEFEN_CONFIG), as 001 lays the three levels out.
            /// </summary>
            public static CTRecordset GetBatchGenerationSettingsForItem(string token, string itemCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT " +
                    "CASE WHEN D.\"U_InheritFromItmGrp\" = 'N' THEN D.\"U_BatchCreate\" WHEN G.\"U_InheritFromGenSet\" = 'N' THEN G.\"U_BatchCreate\" " +
                    "ELSE (SELECT MIN(C.\"U_BatchCreate\") FROM \"@DORBEFEN_CONFIG\" C) END AS \"U_BatchCreate\", " +
                    "CASE WHEN D.\"U_InheritFromItmGrp\" = 'N' THEN D.\"U_GenBatchPoint\" WHEN G.\"U_InheritFromGenSet\" = 'N' THEN G.\"U_GenBatchPoint\" " +
                    "ELSE (SELECT MIN(C.\"U_GenBatchPoint\") FROM \"@DORBEFEN_CONFIG\" C) END AS \"U_GenBatchPoint\" " +
                    "FROM \"OITM\" I LEFT JOIN \"@DORBEFEN_OIDT\" D ON D.\"U_ItemCode\" = I.\"ItemCode\" " +
                    "LEFT JOIN \"OITB\" G ON G.\"ItmsGrpCod\" = I.\"ItmsGrpCod\" WHERE I.\"ItemCode\" = @p0", itemCode);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The stock postings an adjustment of one of the order's document lines must correct: the inventory
            /// log lines (OITL) of the document line (its object type, entry and line), each with its item,
            /// warehouse, quantity and the document's object type as U_OperType; by log entry. The order
            /// (docEntry) owns the line already and does not narrow it further.
            /// </summary>
            public static CTRecordset GetFifoLayersForCorrection(string token, int docEntry, string objType, int operEntry, int operLine)
            {
                int type;
                int.TryParse(objType, out type);
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"LogEntry\", CAST(T0.\"DocType\" AS VARCHAR(20)) AS \"U_OperType\", T0.\"DocEntry\", T0.\"DocLine\", " +
                    "T0.\"ItemCode\", T0.\"LocCode\", T0.\"DocQty\" FROM \"OITL\" T0 " +
                    "WHERE T0.\"DocType\" = @p0 AND T0.\"DocEntry\" = @p1 AND T0.\"DocLine\" = @p2 ORDER BY T0.\"LogEntry\"",
                    type, operEntry, operLine);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The substitutes of an item line of a manufacturing order (@DORBEFEN_MOR3 by DocEntry and
            /// U_LineNum): the item's substitute lines (@DORBEFEN_SIT1) for its revision (or none) that
            /// replace an item (U_RplItm Y) and are valid on the date, with the setting of the order's
            /// product bill (item and revision; @DORBEFEN_SIT2) for the line disabling it or setting its
            /// ratio, as API.Tools.SubstituteTools reads them. Columns: SubstituteCode, SubstituteRevCode,
            /// Ratio (1 where none is set), InStock (in the warehouse given), RequiredQuantity (the line's
            /// U_Result times the ratio).
            /// </summary>
            public static CTRecordset GetSubstituteItems(string token, string itemCode, string revision, string productCode, string productRevision, DateTime date, int baseEntry, int baseLineNo, string whsCode)
            {
                const string ratio = "CASE WHEN IFNULL(CASE WHEN T2.\"U_BomCode\" IS NULL THEN T1.\"U_Ratio\" ELSE T2.\"U_Ratio\" END, 0) <= 0 THEN 1 ELSE CASE WHEN T2.\"U_BomCode\" IS NULL THEN T1.\"U_Ratio\" ELSE T2.\"U_Ratio\" END END";
                var query = new QueryManager
                {
                    CommandText = "SELECT T1.\"U_SItemCode\" AS \"SubstituteCode\", T1.\"U_SRevision\" AS \"SubstituteRevCode\", " + ratio + " AS \"Ratio\", " +
                                  "IFNULL((SELECT W.\"OnHand\" FROM \"OITW\" W WHERE W.\"ItemCode\" = T1.\"U_SItemCode\" AND W.\"WhsCode\" = @WhsCode), 0) AS \"InStock\", " +
                                  "IFNULL((SELECT M.\"U_Result\" FROM \"@DORBEFEN_MOR3\" M WHERE M.\"DocEntry\" = @BaseEntry AND M.\"U_LineNum\" = @BaseLine), 0) * " + ratio + " AS \"RequiredQuantity\" " +
                                  "FROM \"@DORBEFEN_SIT1\" T1 " +
                                  "LEFT JOIN \"@DORBEFEN_SIT2\" T2 ON T2.\"Code\" = T1.\"Code\" AND T2.\"U_ParentLineNo\" = CAST(T1.\"U_LineNum\" AS VARCHAR(20)) " +
                                  "AND T2.\"U_BomCode\" = @BomCode AND IFNULL(T2.\"U_BomRevCode\", '') IN ('', @BomRevCode) " +
                                  "AND (T2.\"U_ValidFrom\" IS NULL OR T2.\"U_ValidFrom\" <= @Date) AND (T2.\"U_ValidTo\" IS NULL OR T2.\"U_ValidTo\" >= @Date) " +
                                  "WHERE T1.\"Code\" = @ItemCode AND IFNULL(T1.\"U_Revision\", '') IN ('', @Revision) AND IFNULL(T1.\"U_RplItm\", 'Y') = 'Y' " +
                                  "AND IFNULL(T1.\"U_SItemCode\", '') <> '' AND (T2.\"U_BomCode\" IS NULL OR IFNULL(T2.\"U_DisableSubs\", 'N') <> 'Y') " +
                                  "AND (T1.\"U_ValidFrom\" IS NULL OR T1.\"U_ValidFrom\" <= @Date) AND (T1.\"U_ValidTo\" IS NULL OR T1.\"U_ValidTo\" >= @Date) " +
                                  "ORDER BY T1.\"U_LineNum\""
                };
                query.AddParameter("WhsCode", whsCode ?? string.Empty);
                query.AddParameter("BaseEntry", baseEntry);
                query.AddParameter("BaseLine", baseLineNo);
                query.AddParameter("BomCode", productCode ?? string.Empty);
                query.AddParameter("BomRevCode", productRevision ?? string.Empty);
                query.AddParameter("Date", date.Date);
                query.AddParameter("ItemCode", itemCode ?? string.Empty);
                query.AddParameter("Revision", revision ?? string.Empty);
                return query.Execute(token);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The bills of materials of the item (@DORBEFEN_OBOM by U_ItemCode) whose description is not
            /// the item's name, with that name: Code, ItemName.
            /// </summary>
            public static CTRecordset UpdateItemDescOnBOM(string token, string itemCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"Code\", T1.\"ItemName\" FROM \"@DORBEFEN_OBOM\" T0 INNER JOIN \"OITM\" T1 ON T1.\"ItemCode\" = T0.\"U_ItemCode\" " +
                    "WHERE T0.\"U_ItemCode\" = @p0 AND COALESCE(T0.\"U_Description\", '') <> COALESCE(T1.\"ItemName\", '') ORDER BY T0.\"Code\"", itemCode);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>Empties one table of the item details (the item details restoration's first step).</summary>
            public static void RestoreItemDetailsRemoveOldData(string token, string tableName)
            {
                using (CTRecordset rs = QueryManager.CreateRecordset(token))
                {
                    rs.DoQuery("DELETE FROM \"" + tableName.Replace("\"", "\"\"") + "\"");
                }
            }

            /// <summary>The items that the item details restoration gives item details: the item code (first column)
            /// of every item of the company without item details, by item code.</summary>
            // A judgement: no file names the items; after the restoration's first step no item has item details,
            // so every item of the item master data (OITM) gets them, as an item added on the client does.
            public static CTRecordset GetItemsToRestoreItemDetails(string token = "")
            {
                CTRecordset rs = QueryManager.CreateRecordset(token);
                rs.DoQuery("SELECT T0.\"ItemCode\" FROM \"OITM\" T0 WHERE NOT EXISTS (SELECT 1 FROM \"@DORBEFEN_OIDT\" T1 " +
                    "WHERE T1.\"U_ItemCode\" = T0.\"ItemCode\") ORDER BY T0.\"ItemCode\"");
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// Brings the bills' tool lines (@DORBEFEN_BOM16, U_RscType T) in step with the machine they name
            /// (U_MachineCode): the machine line of the same bill and routing operation (U_RscType M) gives its
            /// queue, setup, run and stock times and rates, cycles, cycle capacity and number of resources, as
            /// the bill of materials screen copies them when the machine is picked, and its four totals, as
            /// RestoreBom16TotalTimes takes them. A tool line whose machine is not on its operation stays as it is.
            /// </summary>
            public static void FixBOM16Tools(string token)
            {
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("UPDATE T0 SET " +
                        "\"U_QueueTime\" = M.\"U_QueueTime\", \"U_QueueRate\" = M.\"U_QueueRate\", \"U_SetupTime\" = M.\"U_SetupTime\", \"U_SetupRate\" = M.\"U_SetupRate\", " +
                        "\"U_RunTime\" = M.\"U_RunTime\", \"U_RunRate\" = M.\"U_RunRate\", \"U_StockTime\" = M.\"U_StockTime\", \"U_StockRate\" = M.\"U_StockRate\", " +
                        "\"U_HasCycles\" = M.\"U_HasCycles\", \"U_CycleCap\" = M.\"U_CycleCap\", \"U_NrOfResources\" = M.\"U_NrOfResources\", " +
                        "\"U_QueueTotal\" = M.\"U_QueueTotal\", \"U_SetupTotal\" = M.\"U_SetupTotal\", \"U_RunTotal\" = M.\"U_RunTotal\", \"U_StockTotal\" = M.\"U_StockTotal\" " +
                        "FROM \"@DORBEFEN_BOM16\" T0 INNER JOIN \"@DORBEFEN_BOM16\" M ON M.\"Code\" = T0.\"Code\" AND M.\"U_RtgCode\" = T0.\"U_RtgCode\" " +
                        "AND M.\"U_OprCode\" = T0.\"U_OprCode\" AND M.\"U_RtgOprCode\" = T0.\"U_RtgOprCode\" AND M.\"U_RscCode\" = T0.\"U_MachineCode\" " +
                        "WHERE T0.\"U_RscType\" = @p0 AND M.\"U_RscType\" = @p1",
                        "T", "M");
                }
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The item's stock figures, one row: in the warehouse given its on hand (WhsQty), ordered
            /// (Ordered) and committed (Commited) quantities (OITW; 0 when the item has no line there),
            /// and over all warehouses their sums (AllWshQty, AllOrdered, AllCommited).
            /// </summary>
            public static CTRecordset GetWhsInfo(string token, string itemCode, string whsCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT " +
                    "COALESCE((SELECT W.\"OnHand\" FROM \"OITW\" W WHERE W.\"ItemCode\" = T0.\"ItemCode\" AND W.\"WhsCode\" = @p1), 0) AS \"WhsQty\", " +
                    "COALESCE((SELECT W.\"OnOrder\" FROM \"OITW\" W WHERE W.\"ItemCode\" = T0.\"ItemCode\" AND W.\"WhsCode\" = @p1), 0) AS \"Ordered\", " +
                    "COALESCE((SELECT W.\"IsCommited\" FROM \"OITW\" W WHERE W.\"ItemCode\" = T0.\"ItemCode\" AND W.\"WhsCode\" = @p1), 0) AS \"Commited\", " +
                    "COALESCE((SELECT SUM(W.\"OnHand\") FROM \"OITW\" W WHERE W.\"ItemCode\" = T0.\"ItemCode\"), 0) AS \"AllWshQty\", " +
                    "COALESCE((SELECT SUM(W.\"OnOrder\") FROM \"OITW\" W WHERE W.\"ItemCode\" = T0.\"ItemCode\"), 0) AS \"AllOrdered\", " +
                    "COALESCE((SELECT SUM(W.\"IsCommited\") FROM \"OITW\" W WHERE W.\"ItemCode\" = T0.\"ItemCode\"), 0) AS \"AllCommited\" " +
                    "FROM \"OITM\" T0 WHERE T0.\"ItemCode\" = @p0", itemCode, whsCode);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The resource lines with no run time (U_RunTime 0 or empty) of the manufacturing orders
            /// not finished or closed, one row each: Key (DocNum), Revision, Routing, Operation,
            /// Resource, Series, DocEntry, U_LineNum.
            /// </summary>
            public static CTRecordset IsThereAnyResourceWithRunTimeZeroAtMor(string token)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"DocNum\" AS \"Key\", T0.\"U_Revision\" AS \"Revision\", T1.\"U_RtgCode\" AS \"Routing\", " +
                    "T1.\"U_OprCode\" AS \"Operation\", T1.\"U_RscCode\" AS \"Resource\", T0.\"Series\", T0.\"DocEntry\", T1.\"U_LineNum\" " +
                    "FROM \"@DORBEFEN_OMOR\" T0 INNER JOIN \"@DORBEFEN_MOR16\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" " +
                    "WHERE COALESCE(T1.\"U_RunTime\", 0) = 0 AND T0.\"U_Status\" NOT IN (@p0, @p1) ORDER BY T0.\"DocNum\", T1.\"U_LineNum\"",
                    "FI", "CL");
                return rs;
            }

            /// <summary>
            /// The resource lines with no run time (U_RunTime 0 or empty) of the bills of materials'
            /// routings, one row each: Key (BOM code), Revision, Routing, Operation, Resource, Code,
            /// U_LineNum.
            /// </summary>
            public static CTRecordset IsThereAnyResourceWithRunTimeZeroAtBom(string token)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"U_BomCode\" AS \"Key\", T0.\"U_RevCode\" AS \"Revision\", T0.\"U_RtgCode\" AS \"Routing\", " +
                    "T0.\"U_OprCode\" AS \"Operation\", T0.\"U_RscCode\" AS \"Resource\", T0.\"Code\", T0.\"U_LineNum\" " +
                    "FROM \"@DORBEFEN_BOM16\" T0 WHERE COALESCE(T0.\"U_RunTime\", 0) = 0 ORDER BY T0.\"U_BomCode\", T0.\"U_RevCode\", T0.\"U_LineNum\"");
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            private const string NoDuplicates = "SELECT 0 AS \"docEntry\", '' AS \"objectCode\", '' AS \"tableName\" FROM \"OUDO\" WHERE 1 = 0";

            /// <summary>
            /// The SQL that finds the documents whose line table (of a document object, with a
            /// U_LineNum field) holds a line number twice: docEntry, objectCode, tableName.
            /// </summary>
            public static string GetDuplicatedULineNumsObj(string token = "")
            {
                var parts = new List<string>();
                foreach (var table in GetLineTables(token))
                {
                    parts.Add("SELECT DISTINCT T0.\"DocEntry\" AS \"docEntry\", " + Literal(table.Key) + " AS \"objectCode\", " + Literal(table.Value[0]) + " AS \"tableName\" " +
                        "FROM \"@" + table.Value[0] + "\" T0 GROUP BY T0.\"DocEntry\", T0.\"U_LineNum\" HAVING COUNT(*) > 1");
                }
                return parts.Count == 0 ? NoDuplicates : string.Join(" UNION ALL ", parts);
            }

            /// <summary>
            /// As GetDuplicatedULineNumsObj, over the log tables of those line tables: a line number
            /// twice within one logged instance of a document.
            /// </summary>
            public static string GetDuplicatedULineNumsLogs(string token = "")
            {
                var parts = new List<string>();
                foreach (var table in GetLineTables(token))
                {
                    if (string.IsNullOrEmpty(table.Value[1]))
                        continue;
                    parts.Add("SELECT DISTINCT T0.\"DocEntry\" AS \"docEntry\", " + Literal(table.Key) + " AS \"objectCode\", " + Literal(table.Value[1]) + " AS \"tableName\" " +
                        "FROM \"@" + table.Value[1] + "\" T0 GROUP BY T0.\"DocEntry\", T0.\"LogInst\", T0.\"U_LineNum\" HAVING COUNT(*) > 1");
                }
                return parts.Count == 0 ? NoDuplicates : string.Join(" UNION ALL ", parts);
            }

            /// <summary>The line tables with a LineNum field of the document objects: (object code, [table, log table]) each.</summary>
            private static List<KeyValuePair<string, string[]>> GetLineTables(string token)
            {
                var tables = new List<KeyValuePair<string, string[]>>();
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T1.\"Code\", T1.\"TableName\", T1.\"LogName\" FROM \"OUDO\" T0 INNER JOIN \"UDO1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "INNER JOIN \"CUFD\" T2 ON T2.\"TableID\" = '@' || T1.\"TableName\" AND T2.\"AliasID\" = @p0 " +
                    "WHERE T0.\"TYPE\" = @p1 ORDER BY T1.\"Code\", T1.\"SonNum\"", "LineNum", "3");
                using (rs)
                {
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        tables.Add(new KeyValuePair<string, string[]>((string)rs.Fields.Item("Code").Value,
                            new[] { (string)rs.Fields.Item("TableName").Value, (string)rs.Fields.Item("LogName").Value }));
                        rs.MoveNext();
                    }
                }
                return tables;
            }

            private static string Literal(string value)
            {
                return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
            }
        }
    }
}
