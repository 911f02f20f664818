using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    /// <summary>
    /// The procedures of the bill of materials report. DORBEFEN_REP_BOM_TREE_PROC, which its selection criteria
    /// screen calls with a flag and a value for each filter (item from, item to, item group, revision status, default
    /// revision, MRP default revision; a filter whose flag is 0 is off) and the item properties' condition on OITM
    /// (empty: none), makes a table of the trees of the bills of materials that the filters keep and returns its
    /// name. A bill is a row of depth 1 (type HR); under a row of a bill, or of a component line (IT) whose item
    /// and revision (else the item's default revision) has one, come the bill's component (IT), co-product (CP)
    /// and scrap (SC) lines at the next depth, to 30 levels. A row's view key is its parent's, a dot and its
    /// place under the parent (components, co-products, scraps, each by sequence), so that the tree reads in key
    /// order; the bills' rows are shown (FilterFlag 1), the others not (0), and a row that has rows under it is a
    /// tree (TreeType_OITT P, else N). Quantities: a line's per unit of its parent (its quantity over the parent
    /// bill's) and for the quantity of its top bill (the parent's times the unit) and per one unit of that bill.
    /// The report screen reads the table's columns by place, and drops it through DORBEFEN_DEL_BOM_TREE_TABLE
    /// when it closes. The rows are made in the work table DORBEFEN_BOM_TREE under a number of the sequence
    /// DORBEFEN_BOM_TREE_SEQ, which also names the table.
    /// </summary>
    [ExecuteInstallAction(4.444)]
    public class CreateBomTreeReportProcedures : SetupCustomAction
    {
        private const string Columns = @"""ItemCode_first"", ""Revision_first"", ""view_key"", ""depth"", ""Tbl_ItemType"", ""LineNum"", ""ItemCode"", ""Revision"", ""U_Result"",
 ""ItemCode_parent"", ""Revision_parent"", ""Quantity_parent"", ""Quantity_unit"", ""TreeType_OITT"", ""TreeType"", ""Quantity_calc"", ""Quantity_calc_unit"", ""InvntryUom"",
 ""U_WhsCode"", ""Item_Description"", ""Revision_Name"", ""Revision_Status"", ""Revision_Is_Default"", ""Revision_Is_MRP_Default"", ""U_Price"", ""ItmsGrpCod"", ""ItmsGrpNam"", ""FilterFlag""";

        private const string TableSql = @"CREATE TABLE ""DORBEFEN_BOM_TREE"" (""RunId"" INTEGER, ""ItemCode_first"" NVARCHAR(50), ""Revision_first"" NVARCHAR(50), ""view_key"" NVARCHAR(254),
 ""depth"" INTEGER, ""Tbl_ItemType"" NVARCHAR(2), ""LineNum"" INTEGER, ""ItemCode"" NVARCHAR(50), ""Revision"" NVARCHAR(50), ""U_Result"" DECIMAL(21,6),
 ""ItemCode_parent"" NVARCHAR(50), ""Revision_parent"" NVARCHAR(50), ""Quantity_parent"" DECIMAL(21,6), ""Quantity_unit"" DECIMAL(21,6), ""TreeType_OITT"" NVARCHAR(1),
 ""TreeType"" INTEGER, ""Quantity_calc"" DECIMAL(21,6), ""Quantity_calc_unit"" DECIMAL(21,6), ""InvntryUom"" NVARCHAR(100), ""U_WhsCode"" NVARCHAR(8),
 ""Item_Description"" NVARCHAR(200), ""Revision_Name"" NVARCHAR(200), ""Revision_Status"" NVARCHAR(20), ""Revision_Is_Default"" INTEGER,
 ""Revision_Is_MRP_Default"" INTEGER, ""U_Price"" DECIMAL(21,6), ""ItmsGrpCod"" INTEGER, ""ItmsGrpNam"" NVARCHAR(100), ""FilterFlag"" INTEGER)";

        private const string SequenceSql = @"CREATE SEQUENCE ""DORBEFEN_BOM_TREE_SEQ""";

        // The revisions of the items (item details lines), by item code.
        private const string Revisions = @"(SELECT T0.""U_ItemCode"", T1.""U_Code"", T1.""U_Description"", T1.""U_Status"", T1.""U_Default"", T1.""U_IsMrpDefault""
 FROM ""@DORBEFEN_OIDT"" T0 JOIN ""@DORBEFEN_IDT1"" T1 ON T1.""Code"" = T0.""Code"")";

        private const string TreeSql = @"CREATE PROCEDURE ""DORBEFEN_REP_BOM_TREE_PROC"" (IN ""ItemFromOn"" INTEGER, IN ""ItemFrom"" NVARCHAR(50), IN ""ItemToOn"" INTEGER, IN ""ItemTo"" NVARCHAR(50),
 IN ""GroupOn"" INTEGER, IN ""ItemGroup"" NVARCHAR(20), IN ""StatusOn"" INTEGER, IN ""Status"" NVARCHAR(20), IN ""DefaultOn"" INTEGER, IN ""IsDefault"" NVARCHAR(10),
 IN ""MrpOn"" INTEGER, IN ""IsMrpDefault"" NVARCHAR(10), IN ""Properties"" NCLOB)
LANGUAGE SQLSCRIPT AS
BEGIN
 DECLARE ""Run"" INTEGER;
 DECLARE ""Depth"" INTEGER := 1;
 DECLARE ""Added"" INTEGER := 1;
 DECLARE ""TableName"" NVARCHAR(100);
 SELECT ""DORBEFEN_BOM_TREE_SEQ"".NEXTVAL INTO ""Run"" FROM DUMMY;
 ""TableName"" := 'DORBEFEN_BOM_TREE_' || CAST(:""Run"" AS NVARCHAR(10));
 INSERT INTO ""DORBEFEN_BOM_TREE"" SELECT :""Run"", B.""U_ItemCode"", B.""U_Revision"",
  LPAD(CAST(ROW_NUMBER() OVER (ORDER BY B.""U_ItemCode"", B.""U_Revision"") AS NVARCHAR(10)), 5, '0'), 1, 'HR', 0, B.""U_ItemCode"", B.""U_Revision"", B.""U_Quantity"",
  NULL, NULL, NULL, 1, 'P', 1, B.""U_Quantity"", 1, I.""InvntryUom"", B.""U_WhsCode"", I.""ItemName"", R.""U_Description"", R.""U_Status"",
  CASE WHEN R.""U_Default"" = 'Y' THEN 1 ELSE 0 END, CASE WHEN R.""U_IsMrpDefault"" = 'Y' THEN 1 ELSE 0 END, B.""U_Price"", I.""ItmsGrpCod"", G.""ItmsGrpNam"", 1
 FROM ""@DORBEFEN_OBOM"" B
 LEFT JOIN ""OITM"" I ON I.""ItemCode"" = B.""U_ItemCode""
 LEFT JOIN ""OITB"" G ON G.""ItmsGrpCod"" = I.""ItmsGrpCod""
 LEFT JOIN " + Revisions + @" R ON R.""U_ItemCode"" = B.""U_ItemCode"" AND R.""U_Code"" = B.""U_Revision""
 WHERE (:""ItemFromOn"" = 0 OR B.""U_ItemCode"" >= :""ItemFrom"") AND (:""ItemToOn"" = 0 OR B.""U_ItemCode"" <= :""ItemTo"")
  AND (:""GroupOn"" = 0 OR CAST(I.""ItmsGrpCod"" AS NVARCHAR(20)) = :""ItemGroup"") AND (:""StatusOn"" = 0 OR R.""U_Status"" = :""Status"")
  AND (:""DefaultOn"" = 0 OR IFNULL(R.""U_Default"", 'N') = :""IsDefault"") AND (:""MrpOn"" = 0 OR IFNULL(R.""U_IsMrpDefault"", 'N') = :""IsMrpDefault"");
 IF LENGTH(:""Properties"") > 0 THEN
  EXEC 'DELETE FROM ""DORBEFEN_BOM_TREE"" WHERE ""RunId"" = ' || CAST(:""Run"" AS NVARCHAR(10))
   || ' AND ""ItemCode"" NOT IN (SELECT ""ItemCode"" FROM ""OITM"" WHERE ' || :""Properties"" || ')';
 END IF;
 WHILE :""Added"" > 0 AND :""Depth"" < 30 DO
  INSERT INTO ""DORBEFEN_BOM_TREE"" SELECT :""Run"", P.""ItemCode_first"", P.""Revision_first"",
   P.""view_key"" || '.' || LPAD(CAST(ROW_NUMBER() OVER (PARTITION BY P.""view_key"" ORDER BY L.""Kind"", L.""U_Sequence"", L.""LineId"") AS NVARCHAR(10)), 5, '0'),
   :""Depth"" + 1, L.""Type"", L.""LineId"", L.""U_ItemCode"", L.""Revision"", L.""U_Result"", P.""ItemCode"", P.""Revision"", L.""BillQuantity"", L.""Unit"",
   CASE WHEN L.""HasBill"" = 1 THEN 'P' ELSE 'N' END, L.""HasBill"", P.""Quantity_calc"" * L.""Unit"", P.""Quantity_calc_unit"" * L.""Unit"",
   I.""InvntryUom"", L.""U_WhsCode"", I.""ItemName"", R.""U_Description"", R.""U_Status"",
   CASE WHEN R.""U_Default"" = 'Y' THEN 1 ELSE 0 END, CASE WHEN R.""U_IsMrpDefault"" = 'Y' THEN 1 ELSE 0 END, L.""U_Price"", I.""ItmsGrpCod"", G.""ItmsGrpNam"", 0
  FROM ""DORBEFEN_BOM_TREE"" P
  JOIN (SELECT X.""Type"", X.""Kind"", X.""LineId"", X.""U_Sequence"", X.""U_ItemCode"", X.""U_Result"", X.""U_WhsCode"", X.""U_Price"",
    B.""U_ItemCode"" AS ""BillItem"", B.""U_Revision"" AS ""BillRevision"", B.""U_Quantity"" AS ""BillQuantity"",
    CASE WHEN B.""U_Quantity"" = 0 THEN 0 ELSE X.""U_Quantity"" / B.""U_Quantity"" END AS ""Unit"",
    IFNULL(NULLIF(X.""U_Revision"", ''), D.""U_Code"") AS ""Revision"",
    CASE WHEN X.""Type"" = 'IT' AND EXISTS (SELECT 1 FROM ""@DORBEFEN_OBOM"" C WHERE C.""U_ItemCode"" = X.""U_ItemCode""
     AND C.""U_Revision"" = IFNULL(NULLIF(X.""U_Revision"", ''), D.""U_Code"")) THEN 1 ELSE 0 END AS ""HasBill""
   FROM (SELECT 'IT' AS ""Type"", 1 AS ""Kind"", ""Code"", ""LineId"", ""U_Sequence"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"", ""U_Result"", ""U_WhsCode"", ""U_Price"" FROM ""@DORBEFEN_BOM1""
    UNION ALL SELECT 'CP', 2, ""Code"", ""LineId"", ""U_Sequence"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"", ""U_Result"", ""U_WhsCode"", NULL FROM ""@DORBEFEN_BOM3""
    UNION ALL SELECT 'SC', 3, ""Code"", ""LineId"", ""U_Sequence"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"", ""U_Result"", ""U_WhsCode"", NULL FROM ""@DORBEFEN_BOM4"") X
   JOIN ""@DORBEFEN_OBOM"" B ON B.""Code"" = X.""Code""
   LEFT JOIN " + Revisions + @" D ON D.""U_ItemCode"" = X.""U_ItemCode"" AND D.""U_Default"" = 'Y') L
   ON L.""BillItem"" = P.""ItemCode"" AND L.""BillRevision"" = P.""Revision""
  LEFT JOIN ""OITM"" I ON I.""ItemCode"" = L.""U_ItemCode""
  LEFT JOIN ""OITB"" G ON G.""ItmsGrpCod"" = I.""ItmsGrpCod""
  LEFT JOIN " + Revisions + @" R ON R.""U_ItemCode"" = L.""U_ItemCode"" AND R.""U_Code"" = L.""Revision""
  WHERE P.""RunId"" = :""Run"" AND P.""depth"" = :""Depth"" AND P.""TreeType"" = 1;
  ""Depth"" := :""Depth"" + 1;
  SELECT COUNT(*) INTO ""Added"" FROM ""DORBEFEN_BOM_TREE"" WHERE ""RunId"" = :""Run"" AND ""depth"" = :""Depth"";
 END WHILE;
 EXEC 'CREATE TABLE ""' || :""TableName"" || '"" AS (SELECT " + Columns + @" FROM ""DORBEFEN_BOM_TREE"" WHERE ""RunId"" = ' || CAST(:""Run"" AS NVARCHAR(10)) || ')';
 DELETE FROM ""DORBEFEN_BOM_TREE"" WHERE ""RunId"" = :""Run"";
 SELECT :""TableName"" AS ""TemporaryTable"" FROM DUMMY;
END";

        // Unquoted, as the report screen calls it.
        private const string DropSql = @"CREATE PROCEDURE DORBEFEN_DEL_BOM_TREE_TABLE (IN ""TemporaryTable"" NVARCHAR(100))
LANGUAGE SQLSCRIPT AS
BEGIN
 EXEC 'DROP TABLE ""' || REPLACE(:""TemporaryTable"", '""', '""""') || '""';
END";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            var rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            rs.DoQuery(TableSql);
            rs.DoQuery(SequenceSql);
            rs.DoQuery(TreeSql);
            rs.DoQuery(DropSql);
            return new Result();
        }
    }
}
