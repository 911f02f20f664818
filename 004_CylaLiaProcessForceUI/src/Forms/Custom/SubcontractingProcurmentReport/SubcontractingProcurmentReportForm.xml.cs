/*
 * Fills the report grid with every purchasing line whose U_DocEntry points at one source document,
 * given by DocEntry. The constructor stores a six-branch UNION ALL query in the inherited query
 * field. InitializeForm binds DocEntry into that query, runs it into a new Query data table,
 * copies the rows into the Data table and sets how the ObjType column is shown. Unfreezing and
 * showing the form sit in a finally block, so every exit still displays it, including the two
 * early returns when nothing is found.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingProcurmentReport
{
    /// <summary>
    /// Bound to the report layout and to form types DORBEFEN_SUBCRpt and 3.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/SubcontractingProcurmentReport/SubcontractingProcurmentReportForm.xml", new string[] { "DORBEFEN_SUBCRpt", "3" }, RequiredLicenceType.ProcessForce)]
    class SubcontractingProcurmentReportForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public SubcontractingProcurmentReportForm(Application application) : base(application)
        {
            // Branch order: purchase order lines, then purchase request lines of type RS, joined
            // to @DORBEFEN_MOR16 and @DORBEFEN_MOR12 for resource and operation data. Next come
            // the same two document kinds for IT lines, with blank resource and operation columns
            // and sequence 0. Last come goods receipt and goods return lines, with no item-type
            // filter and the name taken from the line's Dscription. Purchase requests take the
            // vendor from the line's VendorNum, not the header. Every branch yields the same 13
            // columns in one order, and inner joins drop lines with no matching master record.
            query = @"select t0.""DocEntry"",t3.""ObjType"",t3.""CardCode"",t10.""CardName"", t3.""DocNum"",t0.""ItemCode"" ,t6.""ItemName"",t0.""ShipDate"",t1.""U_RscCode"" ,t4.""U_RscName"",t2.""U_OprCode"" ,t5.""U_OprName"" ,t2.""U_OprSequence""
 from POR1 t0
inner Join ""@DORBEFEN_MOR16"" t1 on T0.""U_DocEntry""=T1.""DocEntry"" and t1.""U_LineNum""=T0.""U_LineNum"" and T0.""U_ItemType""='RS'
inner join ""@DORBEFEN_MOR12"" t2 on t1.""DocEntry""=t2.""DocEntry"" and t1.""U_RtgCode""=t2.""U_RtgCode"" and t1.""U_OprCode""=t2.""U_OprCode"" and t1.""U_RtgOprCode""=t2.""U_RtgOprCode""
inner join OPOR t3 on t0.""DocEntry""=t3.""DocEntry""
inner join ""@DORBEFEN_ORSC"" t4 on t1.""U_RscCode""=t4.""U_RscCode""
inner join ""@DORBEFEN_OOPR"" t5 on t2.""U_OprCode""=t5.""U_OprCode""
inner join oitm t6 on t0.""ItemCode""=t6.""ItemCode""
inner join ocrd t10 on t3.""CardCode""=t10.""CardCode""
where t1.""DocEntry""=@DocEntry

union all
select t0.""DocEntry"",t3.""ObjType"",t10.""CardCode"",t10.""CardName"", t3.""DocNum"",t0.""ItemCode"" ,t6.""ItemName"",t0.""ShipDate"",t1.""U_RscCode"" ,t4.""U_RscName"",t2.""U_OprCode"" ,t5.""U_OprName"" ,t2.""U_OprSequence""
 from PRQ1 t0
inner Join ""@DORBEFEN_MOR16"" t1 on T0.""U_DocEntry""=T1.""DocEntry"" and t1.""U_LineNum""=T0.""U_LineNum"" and T0.""U_ItemType""='RS'
inner join ""@DORBEFEN_MOR12"" t2 on t1.""DocEntry""=t2.""DocEntry"" and t1.""U_RtgCode""=t2.""U_RtgCode"" and t1.""U_OprCode""=t2.""U_OprCode"" and t1.""U_RtgOprCode""=t2.""U_RtgOprCode""
inner join OPRQ t3 on t0.""DocEntry""=t3.""DocEntry""
inner join ""@DORBEFEN_ORSC"" t4 on t1.""U_RscCode""=t4.""U_RscCode""
inner join ""@DORBEFEN_OOPR"" t5 on t2.""U_OprCode""=t5.""U_OprCode""
inner join ocrd t10 on t0.""VendorNum""=t10.""CardCode""
inner join oitm t6 on t0.""ItemCode""=t6.""ItemCode""
where t1.""DocEntry""=@DocEntry
union all
select t0.""DocEntry"",t3.""ObjType"",t3.""CardCode"",t10.""CardName"", t3.""DocNum"",t0.""ItemCode"" ,t6.""ItemName"",t0.""ShipDate"",'' ,'','','' ,0
 from POR1 t0
 inner join opor t3 on t0.""DocEntry""=t3.""DocEntry"" 
inner join oitm t6 on t0.""ItemCode""=t6.""ItemCode""
inner join ocrd t10 on t3.""CardCode""=t10.""CardCode""
where t0.""U_DocEntry""=@DocEntry and   T0.""U_ItemType""='IT'
union all
select t0.""DocEntry"",t3.""ObjType"",t10.""CardCode"",t10.""CardName"", t3.""DocNum"",t0.""ItemCode"" ,t6.""ItemName"",t0.""ShipDate"",'' ,'','','' ,0
 from PRQ1 t0
 inner join OPRQ t3 on t0.""DocEntry""=t3.""DocEntry"" 
inner join oitm t6 on t0.""ItemCode""=t6.""ItemCode""
inner join ocrd t10 on t0.""VendorNum""=t10.""CardCode""
where t0.""U_DocEntry""=@DocEntry and   T0.""U_ItemType""='IT'
union all
select t0.""DocEntry"",t0.""ObjType"",t1.""CardCode"",t1.""CardName"", t1.""DocNum"",t0.""ItemCode"" ,
t0.""Dscription"",t0.""ShipDate"",'' ,'','' ,'' , 0
from ""PDN1"" t0
inner join ""OPDN"" t1 on t1.""DocEntry"" = t0.""DocEntry""
where t0.""U_DocEntry""=@DocEntry
union all
select t0.""DocEntry"",t0.""ObjType"",t1.""CardCode"",t1.""CardName"", t1.""DocNum"",t0.""ItemCode"" ,
t0.""Dscription"",t0.""ShipDate"",'' ,'','' ,'' , 0
from ""RPD1"" t0
inner join ""ORPD"" t1 on t1.""DocEntry"" = t0.""DocEntry""
where t0.""U_DocEntry""=@DocEntry
";
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                ItemUtils.SubContracting.GetProcurmentDocumentType(string.Empty);

                DataTable dt = form.DataSources.DataTables.Add("Query");
                // GetPreparedSQL returns the statement with the DocEntry value bound into all six
                // @DocEntry placeholders as plain SQL text, because DataTable.ExecuteQuery accepts
                // only a finished string.
                CylaLia.Core.DI.Database.QueryManager qm = new QueryManager { CommandText = query };
                qm.AddParameter("DocEntry", DocEntry);
                var preparedSQL = qm.GetPreparedSQL();
                dt.ExecuteQuery(preparedSQL);

                // With no rows, the Data table and grid stay as the layout loaded them, and the
                // finally block still shows the form.
                if (dt.Rows.Count == 0)
                    return;
                // A first row whose DocEntry reads empty or "0" also counts as no result, so the
                // copy below is skipped.
                var docNum = dt.GetValue("DocEntry", 0).ToString();
                if (string.IsNullOrEmpty(docNum) || docNum == "0")
                {
                    return;
                }
                // Only row data is serialized and loaded, without column definitions, so the Data
                // table must already have columns matching the query's 13 outputs.
                string xml = dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);

                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);
                var item = form.Items.Item("Rpt");
                var grid = item.Specific as Grid;
                var cols = grid.Columns;
                var col = cols.Item("ObjType");
                var comboColumn = (col as ComboBoxColumn);
                // The ObjType column then shows each combo entry's description instead of the
                // stored object-type value.
                comboColumn.DisplayType = BoComboDisplayType.cdt_Description;
                // This runs only on the full path, not after either early return.
                Memory.ReleaseComObject(comboColumn, col, cols, grid, item, dt);
            }
            finally
            {
                // This runs on every way out of the try, so the form is unfrozen and shown even
                // after an exception.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
