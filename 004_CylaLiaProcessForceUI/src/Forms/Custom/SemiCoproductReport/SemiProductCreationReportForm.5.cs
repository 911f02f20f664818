/*
 * Fills a report form with the documents listed in ListOfDocEntrys. The constructor stores SQL
 * with an @List placeholder. InitializeForm fills in that placeholder and runs the query into a
 * scratch DataTable named Query. It then copies the rows into the form's Data table.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Services;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [
        LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.CreationReport, RequiredLicenceType.Standard)
    ]
    class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // Joins each OMOR row to its item name in oitm and to its revision description in
            // IDT1, matching both the revision code and the parent item code. An entry with no
            // match in either inner join is left out of the report.
            query = "select\r\n"
                + "t0.\"DocEntry\",t0.\"DocNum\",t0.\"U_ItemCode\",t1.\"ItemName\",t0.\"U_Revision\",t2.\"U_Description\" ,t0.\"U_Quantity\",t0.\"U_RequiredDate\"\r\n"
                + "\r\n"
                + " from \"@DORBEFEN_OMOR\" t0 \r\n"
                + " inner join oitm t1 on t0.\"U_ItemCode\"=t1.\"ItemCode\"\r\n"
                + " inner join \"@DORBEFEN_IDT1\" t2 on t0.\"U_Revision\"=t2.\"U_Code\" and T0.\"U_ItemCode\"=t2.\"U_ParentItemCode\"\r\n"
                + " where t0.\"DocEntry\" in (@List)\r\n";
        }
        public override void InitializeForm(Form form)
        {
            string Xml;
            try
            {
                DataTable table = form.DataSources.DataTables.Add("Query");
                QueryManager query_manager = new QueryManager
                {
                    CommandText = query
                };
                // Replaces @List with the IN-list text generated from ListOfDocEntrys.
                query_manager.AddParameter("List", QueryManager.GenerateSqlInStatment(this.ListOfDocEntrys));
                string prepared_query = query_manager.GetPreparedSQL();
                table.ExecuteQuery(prepared_query);
                Xml = table.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                // Item("Data") requires the form layout to define a table with that name. The rows
                // pass through data-only XML because the query results sit in the separate Query
                // table.
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, Xml);
            }
            finally
            {
                // The form is unfrozen and shown even if the query or the load throws.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
