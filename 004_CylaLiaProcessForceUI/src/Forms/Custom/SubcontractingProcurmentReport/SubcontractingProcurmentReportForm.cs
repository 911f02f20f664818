/*
 * Builds a report form that lists the procurement documents tied to one document entry. The
 * constructor stores a six-branch union query. InitializeForm runs that query with the DocEntry
 * value and copies the rows into the form's "Data" table. It then sets the grid's ObjType column
 * to show descriptions. The form is always unfrozen and shown at the end, even when no rows come
 * back.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SubcontractingProcurmentReport
{
    [LoadForm("DORBEFEN_SubCpRpt", "UI/Forms/Custom/SubcontractingProcurmentReport/SubcontractingProcurmentReportForm.xml", new string[] { "DORBEFEN_SUBCRpt", "3" }, RequiredLicenceType.Subcontracting, RequiredLicenceType.Standard)]
    class SubcontractingProcurmentReportForm : AbstractFormInitializer
    {
        public SubcontractingProcurmentReportForm(Application application) : base(application)
        {
            // Each branch must return the same 13 columns in the same order. The two "RS" branches
            // join routing, resource and operation tables. The "IT" branches and the
            // receipt/return branches fill those four columns with '' and the sequence with 0.
            // Purchase request branches take the vendor from the line's VendorNum instead of a
            // header card code. UNION ALL keeps duplicate rows.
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
                SubContracting.GetProcurmentDocumentType(string.Empty);
                
                // The query result goes into a separate "Query" table. The rows reach the grid
                // only if the checks below pass.
                DataTable dataTable = form.DataSources.DataTables.Add("Query");
                QueryManager queryManager = new QueryManager();
                queryManager.CommandText = query;
                // The @DocEntry placeholder appears in all six branches, so this one parameter
                // feeds each of them.
                queryManager.AddParameter("DocEntry", DocEntry);
                // DataTable.ExecuteQuery takes a plain SQL string, so the parameter is merged into
                // the text before execution.
                string execQuery = queryManager.GetPreparedSQL();
                dataTable.ExecuteQuery(execQuery);
                // With no rows, "Data" stays as loaded and the grid shows nothing, but the finally
                // block still makes the form visible.
                if (dataTable.Rows.Count == 0) return;                
                // Only the first row's DocEntry is tested. An empty value or "0" leaves the grid
                // unfilled.
                if (dataTable.GetValue("DocEntry", 0).ToString() is string documentEntry && !string.IsNullOrEmpty(documentEntry) && documentEntry != "0")
                {
                    // Serializing with dxs_DataOnly and loading into "Data" copies only the rows,
                    // so "Data" keeps its own column definitions.
                    var xml = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                    form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);
                    var item = form.Items.Item("Rpt");
                    var gridItem = item.Specific as Grid;
                    var cols = gridItem.Columns;
                    var objType = cols.Item("ObjType");

                    var cbx = objType as ComboBoxColumn;
                    // With cdt_Description the combo shows the text for each ObjType value, not
                    // the raw code.
                    cbx.DisplayType = BoComboDisplayType.cdt_Description;
                    // Releases the COM wrappers obtained above, including the temporary "Query"
                    // table.
                    Memory.ReleaseComObject(cbx, objType, cols, gridItem, item, dataTable);
                }
            }
            finally
            {
                // This runs whether initialization succeeds or throws, so the form is never left
                // frozen or hidden. Exceptions still propagate, because there is no catch.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
