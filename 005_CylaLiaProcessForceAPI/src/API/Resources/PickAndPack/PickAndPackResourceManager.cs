using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Resources.PickAndPack
{
    /// <summary>
    /// The SQL of the pick and pack jobs, by name (HANA form; values go in as named parameters
    /// added to the query manager that runs them).
    /// </summary>
    public static class PickAndPackResourceManager
    {
        /// <summary>The newest draft of a goods return (object type 21): DocEntry.</summary>
        public const string GetLastGoodsReturnDraft =
            "SELECT TOP 1 T0.\"DocEntry\" FROM \"ODRF\" T0 WHERE T0.\"ObjType\" = '21' ORDER BY T0.\"DocEntry\" DESC";

        /// <summary>The newest draft of a goods receipt PO (object type 20): DocEntry.</summary>
        public const string GetLastGoodsReceiptPODraft =
            "SELECT TOP 1 T0.\"DocEntry\" FROM \"ODRF\" T0 WHERE T0.\"ObjType\" = '20' ORDER BY T0.\"DocEntry\" DESC";

        /// <summary>
        /// The lines of the inventory transfer @InvTransferDocEntry, as a purchase document's lines
        /// copied from it read them.
        /// </summary>
        public const string GetInvTransferLines =
            "SELECT T0.\"DocEntry\", T0.\"LineNum\", T0.\"ItemCode\", T0.\"Quantity\", T0.\"ShipDate\", T0.\"UomEntry\", T0.\"Currency\", T0.\"WhsCode\", " +
            "T0.\"U_DocEntry\", T0.\"U_DocNum\", T0.\"U_ItemType\", T0.\"U_LineNum\" " +
            "FROM \"WTR1\" T0 WHERE T0.\"DocEntry\" = @InvTransferDocEntry ORDER BY T0.\"LineNum\"";

        /// <summary>
        /// The user fields of the client's batches (OBTN) that a pick receipt's picked lines
        /// (@DORBEFEN_PRE2) have too (same alias), one row a valid value (none: one row with empty
        /// ones), as the batch generator screen reads them.
        /// </summary>
        public const string GetCommonUDFsOBTNandPRE2 =
            "SELECT T0.\"AliasID\", T0.\"Descr\", T0.\"FieldID\", T0.\"TypeID\", T0.\"EditType\", T0.\"Dflt\", " +
            "IFNULL(T2.\"FldValue\", '') AS \"ValidValue\", IFNULL(T2.\"Descr\", '') AS \"ValidValueDesc\" " +
            "FROM \"CUFD\" T0 INNER JOIN \"CUFD\" T1 ON T1.\"TableID\" = '@DORBEFEN_PRE2' AND T1.\"AliasID\" = T0.\"AliasID\" " +
            "LEFT OUTER JOIN \"UFD1\" T2 ON T2.\"TableID\" = T0.\"TableID\" AND T2.\"FieldID\" = T0.\"FieldID\" " +
            "WHERE T0.\"TableID\" = 'OBTN' ORDER BY T0.\"FieldID\", T2.\"IndexID\"";

        /// <summary>
        /// The serial numbers of item @ItemCode in warehouse @WhsCode (OSRN as T0, its warehouse quantity OSRQ as
        /// T1, in stock), as the pick order's serial selector lists them for its order @DocEntry (the caller's
        /// columns in {0}, its conditions added after the WHERE): IntSerial, ManSerial, BatchId (lot), SysNum,
        /// Revision, OnPor (1 when a picked line not issued of another pick order holds it), AllocQty (0: the
        /// warehouse quantities keep no committed serials), ExpDate, BinAbs and BinCode (none).
        /// </summary>
        public const string SerialsQuery =
            "SELECT T0.\"DistNumber\" AS \"IntSerial\", T0.\"MnfSerial\" AS \"ManSerial\", T0.\"LotNumber\" AS \"BatchId\", T0.\"SysNumber\" AS \"SysNum\", " +
            "CAST('' AS NVARCHAR(50)) AS \"Revision\", " +
            "CASE WHEN EXISTS (SELECT 1 FROM \"@DORBEFEN_POR2\" P WHERE P.\"DocEntry\" <> @DocEntry AND P.\"U_ItemCode\" = T0.\"ItemCode\" AND P.\"U_SnSysNumber\" = T0.\"SysNumber\" AND IFNULL(P.\"U_Issued\", 'N') <> 'Y') THEN '1' ELSE '0' END AS \"OnPor\", " +
            "'0' AS \"AllocQty\", T0.\"ExpDate\", 0 AS \"BinAbs\", CAST('' AS NVARCHAR(228)) AS \"BinCode\"{0} " +
            "FROM \"OSRN\" T0 INNER JOIN \"OSRQ\" T1 ON T1.\"MdAbsEntry\" = T0.\"AbsEntry\" " +
            "WHERE T1.\"ItemCode\" = @ItemCode AND T1.\"WhsCode\" = @WhsCode AND T1.\"Quantity\" > 0";

        /// <summary>
        /// SerialsQuery for a warehouse with bin locations: the same serials; their bin is chosen on the
        /// selected serials' grid, as the stand-in keeps no bin quantities of serial numbers.
        /// </summary>
        public const string SerialsQueryWithBinLocations = SerialsQuery;

        private static readonly Dictionary<string, string> resources = new Dictionary<string, string>
        {
            { nameof(GetCommonUDFsOBTNandPRE2), GetCommonUDFsOBTNandPRE2 },
            { nameof(GetLastGoodsReturnDraft), GetLastGoodsReturnDraft },
            { nameof(GetLastGoodsReceiptPODraft), GetLastGoodsReceiptPODraft },
            { nameof(GetInvTransferLines), GetInvTransferLines },
            { nameof(SerialsQuery), SerialsQuery },
            { nameof(SerialsQueryWithBinLocations), SerialsQueryWithBinLocations },
        };

        /// <summary>The SQL named <paramref name="name"/>.</summary>
        public static string GetResurce(string name)
        {
            string sql;
            if (!resources.TryGetValue(name, out sql))
                throw new ArgumentException("No pick and pack query is named " + name + ".", "name");
            return sql;
        }
    }
}
