using System;
using System.Reflection;

namespace CylaLia.ProcessForce.API.Resources.MORSelector
{
    /// <summary>
    /// The queries of the manufacturing order selection screens, kept as named texts: GetResurce(name)
    /// gives the text of the member of that name.
    /// </summary>
    public static partial class MORSelectorResourceManager
    {
        public static string GetResurce(string name)
        {
            var field = typeof(MORSelectorResourceManager).GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (field == null)
                throw new ArgumentException("No query named " + name, nameof(name));
            return (string)field.GetValue(null);
        }

        /// <summary>
        /// The manufacturing orders among @docEntries (an IN list) that have production data collection
        /// tasks still open: the order (U_BaseEntry) of each running task entry (DORBEFEN_OTRT), once
        /// per entry.
        /// </summary>
        internal const string docEntriesOfMorsThatHaveOpenedPDCTasks =
            "SELECT T0.\"U_BaseEntry\" FROM \"@DORBEFEN_OTRT\" T0 WHERE T0.\"U_BaseEntry\" IN (@docEntries)";
    }
}

namespace CylaLia.ProcessForce.API.Resources.MORSelector
{
    public static partial class MORSelectorResourceManager
    {
        /// <summary>
        /// The manufacturing order selector (the MOR selector and close orders screens): fills a table
        /// (made anew each time, read back by name on another connection, so not a session's temporary
        /// one) with the manufacturing orders that pass the filters @par1..@par31 and returns the
        /// table's name (TableName). Each row: its number (RowsHeader), the Close and Finish ticks (not
        /// ticked), the status's name (@par25..@par30 for NS, SC, ST, RL, FI, CL), the order's columns
        /// the screens show and the user field columns @par24 names (",t1."U_A",...") that it does not hold already. Each filter left
        /// empty ('', or 0 for the order numbers) is not applied: order number range (1, 2), required,
        /// planned start and planned end date ranges (3..8, yyyyMMdd), distribution rule range (9, 10),
        /// sales order number range (11, 12) and that order's customer range (13, 14) of a sales order
        /// the order is made for, resource range (15, 16) and resource group (17) of a resource of its
        /// operations, item code range (18, 19), item groups (20), warehouses (21), statuses (22),
        /// series (23); lists come with their values joined by carriage returns. @par31 is a condition
        /// on the order's item (T5, the item's row of OITM) that begins with AND.
        /// </summary>
        internal const string GetMORSelectorDynSQL =
            "DROP TABLE IF EXISTS \"MORSelector\";\n" +
            "DO $$\n" +
            "DECLARE cols TEXT := 'CAST(ROW_NUMBER() OVER (ORDER BY t1.\"DocNum\") AS INTEGER) AS \"RowsHeader\", ''N'' AS \"Close\", ''N'' AS \"Finish\",\n" +
            "    CASE t1.\"U_Status\" WHEN ''NS'' THEN $21 WHEN ''SC'' THEN $22 WHEN ''ST'' THEN $23 WHEN ''RL'' THEN $24 WHEN ''FI'' THEN $25 WHEN ''CL'' THEN $26 END AS \"StatusName\",\n" +
            "    t1.\"DocEntry\", t1.\"DocNum\", t1.\"U_CloseDate\", t1.\"U_ItemCode\", t1.\"U_Description\", t1.\"U_Status\", t1.\"U_Revision\", t1.\"U_Quantity\",\n" +
            "    t1.\"U_ActualQty\", t1.\"U_InventoryUoM\", t1.\"U_RequiredDate\", t1.\"U_PlannedStartDate\", t1.\"U_PlannedEndDate\", t1.\"U_Priority\",\n" +
            "    t1.\"U_SchedulingMtd\", t1.\"U_Warehouse\", t1.\"U_Factor\", t1.\"U_Series\", t1.\"U_BOMCode\", t1.\"U_RtgCode\", t1.\"U_OcrCode\", t1.\"U_OcrCode2\",\n" +
            "    t1.\"U_OcrCode3\", t1.\"U_OcrCode4\", t1.\"U_OcrCode5\", t1.\"U_Project\", t1.\"U_Remarks\", t1.\"U_Price\", t1.\"U_AbsManTime\"';\n" +
            "    udf TEXT;\n" +
            "BEGIN\n" +
            "SELECT STRING_AGG(',' || c, '') INTO udf FROM UNNEST(STRING_TO_ARRAY(@par24, ',')) AS c WHERE c <> '' AND STRPOS(cols, c) = 0;\n" +
            "EXECUTE 'CREATE TABLE \"MORSelector\" AS SELECT ' || cols || COALESCE(udf, '') || '\n" +
            "FROM \"@DORBEFEN_OMOR\" t1 LEFT JOIN \"OITM\" T5 ON T5.\"ItemCode\" = t1.\"U_ItemCode\"\n" +
            "WHERE ($1 = 0 OR t1.\"DocNum\" >= $1) AND ($2 = 0 OR t1.\"DocNum\" <= $2)\n" +
            "    AND ($3 = '''' OR TO_VARCHAR(t1.\"U_RequiredDate\", ''YYYYMMDD'') >= $3) AND ($4 = '''' OR TO_VARCHAR(t1.\"U_RequiredDate\", ''YYYYMMDD'') <= $4)\n" +
            "    AND ($5 = '''' OR TO_VARCHAR(t1.\"U_PlannedStartDate\", ''YYYYMMDD'') >= $5) AND ($6 = '''' OR TO_VARCHAR(t1.\"U_PlannedStartDate\", ''YYYYMMDD'') <= $6)\n" +
            "    AND ($7 = '''' OR TO_VARCHAR(t1.\"U_PlannedEndDate\", ''YYYYMMDD'') >= $7) AND ($8 = '''' OR TO_VARCHAR(t1.\"U_PlannedEndDate\", ''YYYYMMDD'') <= $8)\n" +
            "    AND ($9 = '''' OR t1.\"U_OcrCode\" >= $9) AND ($10 = '''' OR t1.\"U_OcrCode\" <= $10)\n" +
            "    AND (($11 = '''' AND $12 = '''' AND $13 = '''' AND $14 = '''') OR EXISTS (SELECT 1 FROM \"@DORBEFEN_MOR6\" S LEFT JOIN \"ORDR\" O ON O.\"DocEntry\" = S.\"U_DocEntry\"\n" +
            "        WHERE S.\"DocEntry\" = t1.\"DocEntry\"\n" +
            "        AND ($11 !~ ''^[0-9]+$'' OR O.\"DocNum\" >= CAST($11 AS BIGINT)) AND ($12 !~ ''^[0-9]+$'' OR O.\"DocNum\" <= CAST($12 AS BIGINT))\n" +
            "        AND ($13 = '''' OR O.\"CardCode\" >= $13) AND ($14 = '''' OR O.\"CardCode\" <= $14)))\n" +
            "    AND (($15 = '''' AND $16 = '''' AND $17 = '''') OR EXISTS (SELECT 1 FROM \"@DORBEFEN_MOR16\" R LEFT JOIN \"@DORBEFEN_ORSC\" G ON G.\"U_RscCode\" = R.\"U_RscCode\"\n" +
            "        WHERE R.\"DocEntry\" = t1.\"DocEntry\" AND ($15 = '''' OR R.\"U_RscCode\" >= $15) AND ($16 = '''' OR R.\"U_RscCode\" <= $16)\n" +
            "        AND ($17 = '''' OR G.\"U_RscGrpCode\" = $17)))\n" +
            "    AND ($18 = '''' OR t1.\"U_ItemCode\" >= $18) AND ($19 = '''' OR t1.\"U_ItemCode\" <= $19)\n" +
            "    AND ($20 = '''' OR LOCATE(CHR(13) || $20 || CHR(13), CHR(13) || CAST(T5.\"ItmsGrpCod\" AS VARCHAR) || CHR(13)) > 0)\n" +
            "    AND ($27 = '''' OR LOCATE(CHR(13) || $27 || CHR(13), CHR(13) || t1.\"U_Warehouse\" || CHR(13)) > 0)\n" +
            "    AND ($28 = '''' OR LOCATE(CHR(13) || $28 || CHR(13), CHR(13) || t1.\"U_Status\" || CHR(13)) > 0)\n" +
            "    AND ($29 = '''' OR LOCATE(CHR(13) || $29 || CHR(13), CHR(13) || CAST(t1.\"Series\" AS VARCHAR) || CHR(13)) > 0) ' || @par31\n" +
            "USING CAST(@par1 AS INTEGER), CAST(@par2 AS INTEGER), CAST(@par3 AS TEXT), CAST(@par4 AS TEXT), CAST(@par5 AS TEXT), CAST(@par6 AS TEXT), CAST(@par7 AS TEXT), CAST(@par8 AS TEXT),\n" +
            "    CAST(@par9 AS TEXT), CAST(@par10 AS TEXT), CAST(@par11 AS TEXT), CAST(@par12 AS TEXT), CAST(@par13 AS TEXT), CAST(@par14 AS TEXT), CAST(@par15 AS TEXT), CAST(@par16 AS TEXT),\n" +
            "    CAST(@par17 AS TEXT), CAST(@par18 AS TEXT), CAST(@par19 AS TEXT), CAST(@par20 AS TEXT),\n" +
            "    CAST(@par25 AS TEXT), CAST(@par26 AS TEXT), CAST(@par27 AS TEXT), CAST(@par28 AS TEXT), CAST(@par29 AS TEXT), CAST(@par30 AS TEXT),\n" +
            "    CAST(@par21 AS TEXT), CAST(@par22 AS TEXT), CAST(@par23 AS TEXT);\n" +
            "END $$;\n" +
            "SELECT 'MORSelector' AS \"TableName\"\n";
    }
}
