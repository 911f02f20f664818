/*
 * Builds a report of selected documents. The constructor stores a SQL template. Initialization
 * fills in the DocEntry list, runs the query into a new "Query" data table, and copies the
 * resulting rows into the form's "Data" table. ListOfDocEntrys must be set before InitializeForm
 * runs.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.Professional, RequiredLicenceType.Basic)]
    class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // The inner joins drop any document whose item, or whose revision matched by code and
            // parent item, is not found. @List is later replaced with the DocEntry values.
            query = @"select
t0.""DocEntry"",t0.""DocNum"",t0.""U_ItemCode"",t1.""ItemName"",t0.""U_Revision"",t2.""U_Description"" ,t0.""U_Quantity"",t0.""U_RequiredDate""

 from ""@DORBEFEN_OMOR"" t0 
 inner join oitm t1 on t0.""U_ItemCode""=t1.""ItemCode""
 inner join ""@DORBEFEN_IDT1"" t2 on t0.""U_Revision""=t2.""U_Code"" and T0.""U_ItemCode""=t2.""U_ParentItemCode""
 where t0.""DocEntry"" in (@List)
";
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                var dataTable = form.DataSources.DataTables.Add("Query");
                QueryManager queryManager = new QueryManager();
                queryManager.CommandText = query;
                queryManager.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));
                var SQL = queryManager.GetPreparedSQL();
                dataTable.ExecuteQuery(SQL);

                // Data-only XML carries rows without column definitions, so the "Data" table keeps
                // its own columns.
                var xml = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);
            }
            finally
            {
                // In finally, so a failed query still leaves the form unfrozen and visible.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
