using CylaLia.Core.DI.Database;
using System;
using CylaLia.ProcessForce.API.Enumerators;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    /// <summary>
    /// Queries on the company's own system tables.
    /// </summary>
    public partial class BaseSystemQueries
    {
        /// <summary>
        /// The user fields of both tables (as the company names them: "@NAME" for user tables), one row
        /// each: Table, Name, Description, Type, SubType, Size, DefaultValue, IsMandatory.
        /// </summary>
        public CTRecordset GetUserDataFieldsToCompare(string token, string table1, string table2)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"TableID\" AS \"Table\", \"AliasID\" AS \"Name\", \"Descr\" AS \"Description\", \"TypeID\" AS \"Type\", " +
                "COALESCE(\"EditType\", '') AS \"SubType\", \"EditSize\" AS \"Size\", \"Dflt\" AS \"DefaultValue\", \"NotNull\" AS \"IsMandatory\" " +
                "FROM \"CUFD\" WHERE \"TableID\" IN (@p0, @p1) ORDER BY \"TableID\", \"FieldID\"", table1, table2);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    public partial class BaseSystemQueries
    {
        /// <summary>The items' properties (client table OITG): number, name; by number.</summary>
        public CTRecordset GetProperties(string token)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"ItmsTypCod\", \"ItmsGrpNam\" FROM \"OITG\" ORDER BY \"ItmsTypCod\"");
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    public partial class BaseSystemQueries
    {
        /// <summary>
        /// The substitutes of a component line for the report of the order's (and the bill of materials')
        /// right-click menu, one row each: the substitute lines of the component's item (@DORBEFEN_SIT1 of its
        /// substitute record) for its revision that name a substitute item, allow the component's kind (U_RplItm,
        /// U_RplCp, U_RplSc for an item, co-product or scrap line) and are valid on the date (an empty bound is
        /// open), less those the product's bill configuration (@DORBEFEN_SIT2 of the line, by product item and
        /// revision) disables; the configuration's ratio, when set, replaces the line's. Columns: SubstituteCode,
        /// SubstituteName, SubstituteRevCode, ValidFrom, ValidTo, Ratio, InStock (the substitute's on hand in the
        /// warehouse given), RequiredQuantity (the order line's planned quantity, U_Result of the line numbered
        /// so in the order given, times the ratio; 0 without such a line) and Remarks.
        /// </summary>
        public CTRecordset GetSubstituteItemsForReport(string token, string itemCode, string revision, string productItemCode,
            string productRevision, DateTime date, int docEntry, ManufacturingComponentType componentType, int lineNumber, string warehouse)
        {
            string replaceField = componentType == ManufacturingComponentType.CoProduct ? "U_RplCp"
                : componentType == ManufacturingComponentType.Scrap ? "U_RplSc" : "U_RplItm";
            string lineTable = componentType == ManufacturingComponentType.CoProduct ? "@DORBEFEN_MOR1"
                : componentType == ManufacturingComponentType.Scrap ? "@DORBEFEN_MOR4" : "@DORBEFEN_MOR3";
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT R.\"SubstituteCode\", R.\"SubstituteName\", R.\"SubstituteRevCode\", R.\"ValidFrom\", R.\"ValidTo\", R.\"Ratio\", " +
                "COALESCE((SELECT W.\"OnHand\" FROM \"OITW\" W WHERE W.\"ItemCode\" = R.\"SubstituteCode\" AND W.\"WhsCode\" = @p5), 0) AS \"InStock\", " +
                "COALESCE((SELECT L.\"U_Result\" FROM \"" + lineTable + "\" L WHERE L.\"DocEntry\" = @p6 AND L.\"U_LineNum\" = @p7), 0) * R.\"Ratio\" AS \"RequiredQuantity\", " +
                "R.\"Remarks\" FROM (" +
                "SELECT T1.\"U_SItemCode\" AS \"SubstituteCode\", I.\"ItemName\" AS \"SubstituteName\", T1.\"U_SRevision\" AS \"SubstituteRevCode\", " +
                "T1.\"U_ValidFrom\" AS \"ValidFrom\", T1.\"U_ValidTo\" AS \"ValidTo\", " +
                "COALESCE(NULLIF(T2.\"U_Ratio\", 0), T1.\"U_Ratio\") AS \"Ratio\", T1.\"U_Remarks\" AS \"Remarks\", T1.\"LineId\" " +
                "FROM \"@DORBEFEN_SIT1\" T1 " +
                "LEFT JOIN \"OITM\" I ON I.\"ItemCode\" = T1.\"U_SItemCode\" " +
                "LEFT JOIN \"@DORBEFEN_SIT2\" T2 ON T2.\"Code\" = T1.\"Code\" AND T2.\"U_ParentLineNo\" = CAST(T1.\"LineId\" AS VARCHAR(20)) " +
                "AND T2.\"U_BomCode\" = @p2 AND T2.\"U_BomRevCode\" = @p3 " +
                "WHERE T1.\"Code\" = @p0 AND T1.\"U_Revision\" = @p1 AND COALESCE(T1.\"U_SItemCode\", '') <> '' " +
                "AND T1.\"" + replaceField + "\" = 'Y' AND COALESCE(T2.\"U_DisableSubs\", 'N') <> 'Y' " +
                "AND (T1.\"U_ValidFrom\" IS NULL OR T1.\"U_ValidFrom\" <= @p4) AND (T1.\"U_ValidTo\" IS NULL OR T1.\"U_ValidTo\" >= @p4)" +
                ") R ORDER BY R.\"LineId\"",
                itemCode, revision ?? string.Empty, productItemCode, productRevision ?? string.Empty, date.Date, warehouse ?? string.Empty, docEntry, lineNumber);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    public partial class BaseSystemQueries
    {
        /// <summary>
        /// Brings the item's costing lines (@DORBEFEN_ITC1 of its item costings) in step with their item
        /// cost, by the costing line's own rule (ItemCostingCostingDetails.Recalculate): each percentage
        /// overhead cost is that percentage of the item cost, each overhead subtotal is its own value, its
        /// other value and its percentage cost, and the total the item cost and both subtotals.
        /// </summary>
        public CTRecordset UpdateItemCostingDetailsFixedAndVariableValues(string token, string itemCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("UPDATE \"@DORBEFEN_ITC1\" SET " +
                "\"U_FixOHPrctCost\" = COALESCE(\"U_ItemCost\", 0) * COALESCE(\"U_FixOHPrct\", 0) / 100, " +
                "\"U_VarOHPrctCost\" = COALESCE(\"U_ItemCost\", 0) * COALESCE(\"U_VarOHPrct\", 0) / 100, " +
                "\"U_FixOHSubTotal\" = COALESCE(\"U_FixOH\", 0) + COALESCE(\"U_FixOHOther\", 0) + COALESCE(\"U_ItemCost\", 0) * COALESCE(\"U_FixOHPrct\", 0) / 100, " +
                "\"U_VarOHSubTotal\" = COALESCE(\"U_VarOH\", 0) + COALESCE(\"U_VarOHOther\", 0) + COALESCE(\"U_ItemCost\", 0) * COALESCE(\"U_VarOHPrct\", 0) / 100, " +
                "\"U_Total\" = COALESCE(\"U_ItemCost\", 0) + COALESCE(\"U_FixOH\", 0) + COALESCE(\"U_FixOHOther\", 0) + COALESCE(\"U_ItemCost\", 0) * COALESCE(\"U_FixOHPrct\", 0) / 100 " +
                "+ COALESCE(\"U_VarOH\", 0) + COALESCE(\"U_VarOHOther\", 0) + COALESCE(\"U_ItemCost\", 0) * COALESCE(\"U_VarOHPrct\", 0) / 100 " +
                "WHERE \"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_OITC\" WHERE \"U_ItemCode\" = @p0)", itemCode);
            return rs;
        }

        /// <summary>
        /// Brings the item's rolled costs (@DORBEFEN_ITC5 of its item costings, kept as text) in step
        /// with their levels, by the roll-up's rule (RollUpPerformer): the total fixed and variable
        /// overhead are those of this level, the lower level and the co-product adjustment, and the total
        /// cost the sum of the total material, resources, fixed and variable overhead.
        /// </summary>
        public CTRecordset UpdateItemRolledCostsFixedAndVariableValues(string token, string itemCode)
        {
            string fixOH = Number("ATLFixOH") + " + " + Number("LLFixOH") + " + " + Number("CAFixOH");
            string varOH = Number("ATLVarOH") + " + " + Number("LLVarOH") + " + " + Number("CAVarOH");
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("UPDATE \"@DORBEFEN_ITC5\" SET " +
                "\"U_TCFixOH\" = CAST(" + fixOH + " AS VARCHAR(128)), " +
                "\"U_TCVarOH\" = CAST(" + varOH + " AS VARCHAR(128)), " +
                "\"U_TCTotal\" = CAST(" + Number("TCMaterial") + " + " + Number("TCResources") + " + " + fixOH + " + " + varOH + " AS VARCHAR(128)) " +
                "WHERE \"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_OITC\" WHERE \"U_ItemCode\" = @p0)", itemCode);
            return rs;
        }

        private static string Number(string column)
        {
            return "CAST(COALESCE(NULLIF(\"U_" + column + "\", ''), '0') AS DECIMAL)";
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    public partial class BaseSystemQueries
    {
        /// <summary>
        /// A numbering range free in the series of both production orders (202) and manufacturing
        /// orders: it starts above every initial, next and last number of their series and spans a
        /// million numbers. One row: ProposedInitNum, ProposedLastNum.
        /// </summary>
        public CTRecordset GetProposedDocumentSeries(string token)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT T0.\"Top\" + 1 AS \"ProposedInitNum\", T0.\"Top\" + 1000000 AS \"ProposedLastNum\" FROM " +
                "(SELECT COALESCE(MAX(GREATEST(COALESCE(\"InitialNum\", 0), COALESCE(\"NextNumber\", 0), COALESCE(\"LastNum\", 0))), 0) AS \"Top\" " +
                "FROM \"NNM1\" WHERE \"ObjectCode\" IN (@p0, @p1)) T0", "202", "DORBEFEN_ManufacOrd");
            return rs;
        }

        /// <summary>
        /// The period indicators of the company's posting periods (OFPR), the one of the period of
        /// today first. Column: Indicator.
        /// </summary>
        public CTRecordset GetPeriodIndicator(string token)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"Indicator\" FROM \"OFPR\" WHERE \"Indicator\" IS NOT NULL " +
                "ORDER BY CASE WHEN CURRENT_DATE BETWEEN \"F_RefDate\" AND \"T_RefDate\" THEN 0 ELSE 1 END, \"AbsEntry\"");
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    public partial class BaseSystemQueries
    {
        /// <summary>
        /// One row, one column (Count, int): the manufacturing orders in production (released or
        /// started), which may already hold resource postings; while there are any, the option to
        /// post resource confirmations may not be changed.
        /// </summary>
        public CTRecordset EnablePostResourceConfirmation(string token)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT CAST(COUNT(*) AS INT) AS \"Count\" FROM \"@DORBEFEN_OMOR\" WHERE \"U_Status\" IN (@p0, @p1)", "RL", "ST");
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    public partial class BaseSystemQueries
    {
        /// <summary>
        /// The stored layout (table DORBEFEN_OCLC) of the columns of a matrix, one row per stored
        /// column among those asked for: Id, Width, IsVisible ("Y"/"N"), IsEditable ("Y"/"N").
        /// </summary>
        public CTRecordset GetColumnConfiguration(string token, string parentId, List<string> columnIds)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            var values = new List<object> { parentId };
            values.AddRange(columnIds ?? new List<string>());
            string columns = columnIds == null || columnIds.Count == 0
                ? "NULL"
                : string.Join(", ", columnIds.Select((p, i) => "@p" + (i + 1)));
            rs.DoQuery("SELECT \"U_ColumnId\" AS \"Id\", \"U_ColumnWidth\" AS \"Width\", \"U_IsColumnVisible\" AS \"IsVisible\", " +
                "\"U_IsColumnEditable\" AS \"IsEditable\" FROM \"@DORBEFEN_OCLC\" WHERE \"U_ParentId\" = @p0 AND \"U_ColumnId\" IN (" + columns + ")",
                values.ToArray());
            return rs;
        }
    }
}
