/*
 * Fills the semi-product creation report form with one row per requested document. The constructor
 * stores SQL selecting documents with item names and revision descriptions. InitializeForm binds
 * ListOfDocEntrys into its IN clause, runs it in a new "Query" data table and copies the rows into
 * the form's "Data" table, so ListOfDocEntrys must be set before initialization.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("DORBEFEN_SemiRpt", @"UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new string[]
    {
        "DORBEFEN_SEMI_CREA_RPT",
        "3"
    }, RequiredLicenceType.SemiCoproducts, RequiredLicenceType.Basic)]
    internal partial class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // Inner joins drop any document lacking a matching item or a revision row matched on
            // both revision code and parent item.
            this.query = "select\r\nt0.\"DocEntry\",t0.\"DocNum\",t0.\"U_ItemCode\",t1.\"ItemName\",t0.\"U_Revision\",t2.\"U_Description\" ,t0.\"U_Quantity\",t0.\"U_RequiredDate\"\r\n\r\n from \"@DORBEFEN_OMOR\" t0 \r\n inner join oitm t1 on t0.\"U_ItemCode\"=t1.\"ItemCode\"\r\n inner join \"@DORBEFEN_IDT1\" t2 on t0.\"U_Revision\"=t2.\"U_Code\" and T0.\"U_ItemCode\"=t2.\"U_ParentItemCode\"\r\n where t0.\"DocEntry\" in (@List)\r\n";
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                DataTable dataTable = form.DataSources.DataTables.Add("Query");
                QueryManager queryManager = new QueryManager
                {
                    CommandText = this.query
                };
                // The @List placeholder receives the IN-list generated from ListOfDocEntrys.
                queryManager.AddParameter("List", QueryManager.GenerateSqlInStatment<int>(this.ListOfDocEntrys));
                string preparedSQL = queryManager.GetPreparedSQL();
                dataTable.ExecuteQuery(preparedSQL);
                string arg = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                // Data-only XML carries rows without column definitions, so "Data" must already
                // have columns matching the query's.
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, arg);
            }
            finally
            {
                // In finally, so the form is unfrozen and shown even when the query fails.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
