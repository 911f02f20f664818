/*
 * Fills the semi-product creation report form with the selected @DORBEFEN_OMOR rows, joined to
 * item names and revision descriptions. The constructor stores the SQL. InitializeForm fills in
 * @List from ListOfDocEntrys, runs the query in a new "Query" data table, and copies the rows into
 * the form's "Data" table.
 */
#region

using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

#endregion

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.ProductionPlanning, RequiredLicenceType.CoProducts)]
    class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(SAPbouiCOM.Application application) : base(application)
        {
            // The @List marker becomes an IN list of DocEntry values. Because the joins are inner
            // joins, a row whose item or revision has no match is left out of the report.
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
                SAPbouiCOM.DataTable dataTable = form.DataSources.DataTables.Add("Query");
                QueryManager queryManager = new QueryManager { CommandText = query };
                queryManager.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));
                string sql = queryManager.GetPreparedSQL();
                dataTable.ExecuteQuery(sql);
                // Only the data goes through the XML, so Data keeps its own column definitions.
                string xmlData = dataTable.SerializeAsXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, xmlData);
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
