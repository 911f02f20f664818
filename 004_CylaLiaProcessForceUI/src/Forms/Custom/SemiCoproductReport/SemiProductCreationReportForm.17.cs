/*
 * Fills a report form with one row per document entry in ListOfDocEntrys, reading header fields
 * joined to the item master for names and to a revision table for descriptions. The constructor
 * stores the SQL; InitializeForm binds the entries, runs the query into a new Query table and
 * copies the rows into the layout's Data table.
 */
using SAPbouiCOM;

using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new string[2] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.PFAdvanced, RequiredLicenceType.PF)]
    class SemiProductCreationReportForm:AbstractFormInitializer
    {
        string query;
        public SemiProductCreationReportForm(Application application) : base(application) {
            // Inner joins leave out any entry whose item or matching revision row is missing.
            this.query = @"select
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
                SAPbouiCOM.DataTable QueryDataTable = form.DataSources.DataTables.Add("Query");

                QueryManager cmd = new QueryManager
                {
                    CommandText = this.query
                };
                // The List placeholder is filled with an IN-clause list generated from the integer
                // entries.
                cmd.AddParameter("List", QueryManager.GenerateSqlInStatment<int>(this.ListOfDocEntrys));

                string sql = cmd.GetPreparedSQL();
                QueryDataTable.ExecuteQuery(sql);

                // Data-only XML carries rows without column definitions, so the Data table must
                // already have columns matching this query's selection.
                string xml = QueryDataTable.SerializeAsXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, xml);
            }
            finally
            {
                // There is no catch: a failing query still propagates, but the form is unfrozen
                // and shown first.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
