/*
 * Fills a report form with production documents, showing each one's item name, revision
 * description, quantity and required date. The constructor sets a query with an @List placeholder.
 * InitializeForm replaces @List with the chosen document entries, runs the query into a temporary
 * data table and copies the rows into the form's "Data" table.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    using SAPbouiCOM;

    [LoadForm(FormUID: "DORBEFEN_SemiRpt", FormFileName: "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", ProcessOnlyOnce: false, MenuUIDs: new[] { "DORBEFEN_SEMI_CREA_RPT", "3" })]
    class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // Because both joins are inner joins, a document whose item, or whose item and
            // revision pair, has no match is left out of the report.
            query = @"select
t0.""DocEntry"",t0.""DocNum"",t0.""U_ItemCode"",t1.""ItemName"",t0.""U_Revision"",t2.""U_Description"" ,t0.""U_Quantity"",t0.""U_RequiredDate""

 from ""@DORBEFEN_OMOR"" t0 
 inner join oitm t1 on t0.""U_ItemCode""=t1.""ItemCode""
 inner join ""@DORBEFEN_IDT1"" t2 on t0.""U_Revision""=t2.""U_Code"" and T0.""U_ItemCode""=t2.""U_ParentItemCode""
 where t0.""DocEntry"" in (@List)
";
        }

        public override void InitializeForm( Form form)
        {
            try
            {
                var dataTable = form.DataSources.DataTables.Add("Query");
                var queryManager = new QueryManager { CommandText = query };
                // @List becomes an IN list built from ListOfDocEntrys.
                queryManager.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));
                string sbo_sql = queryManager.GetPreparedSQL();
                dataTable.ExecuteQuery(sbo_sql);

                // dxs_DataOnly carries only the rows, not the column definitions, so the rows load
                // into the columns "Data" already has.
                string xml = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);
            }
            finally
            {
                // This runs even if the query fails, so the form still appears, with no rows
                // loaded.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
