/*
 * Fills a report form with the documents listed in ListOfDocEntrys. The constructor stores SQL
 * that joins document headers with item master data and item revisions. Initialization substitutes
 * the doc entry list, runs the query into a new Query table and copies its rows into the form's
 * Data table.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.RecordBuilders;
using CylaLia.ProcessForce.UI.Extensions;
using CylaLia.ProcessForce.DatabaseLayer.Data;
namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.MouldYell, RequiredLicenceType.SemiProducts)]
    class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // Both joins are inner joins. A document therefore appears only if its item exists and
            // a revision row matches both its revision code and its parent item.
            this.query = @"select
t0.""DocEntry"",t0.""DocNum"",t0.""U_ItemCode"",t1.""ItemName"",t0.""U_Revision"",t2.""U_Description"" ,t0.""U_Quantity"",t0.""U_RequiredDate""

 from ""@DORBEFEN_OMOR"" t0 
 inner join oitm t1 on t0.""U_ItemCode""=t1.""ItemCode""
 inner join ""@DORBEFEN_IDT1"" t2 on t0.""U_Revision""=t2.""U_Code"" and T0.""U_ItemCode""=t2.""U_ParentItemCode""
 where t0.""DocEntry"" in (@List)
";
        }
        public override void InitializeForm(Form form)
        {
            try
            { 
                DataTable table = form.DataSources.DataTables.Add("Query");
                QueryManager qm = new QueryManager { CommandText = query }; 
                // GenerateSqlInStatment turns ListOfDocEntrys into the text that replaces @List
                // inside the IN clause.
                qm.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));

                var _query = qm.GetPreparedSQL(); 
                table.ExecuteQuery(_query);
                var xml = table.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                // Only rows are transferred (dxs_DataOnly), so the Data table keeps its own
                // defined columns rather than taking the Query table's.
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml); 
            }
            finally
            {
                // These steps run even if the query fails, so the form is still displayed, without
                // rows, instead of staying frozen and hidden.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
