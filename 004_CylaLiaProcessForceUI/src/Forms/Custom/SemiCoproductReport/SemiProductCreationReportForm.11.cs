/*
 * Fills a report form with one row per listed document entry. The constructor stores the SQL text.
 * InitializeForm fills in its list placeholder, runs the query into a scratch DataTable, and
 * copies the resulting rows into the form's Data table.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new string[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.Reporting, RequiredLicenceType.Basic)]
    internal partial class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // Joins each header row to its item name and to the revision row that matches both the
            // revision code and the parent item; @List is the placeholder that InitializeForm
            // replaces.
            query = @"select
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
                DataTable dataTable = form.DataSources.DataTables.Add("Query");

                var queryManager = new QueryManager();
                queryManager.CommandText = query;
                // ListOfDocEntrys is turned into the text of the IN clause and bound to the List
                // placeholder.
                queryManager.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));

                string preparedSql = queryManager.GetPreparedSQL();

                dataTable.ExecuteQuery(preparedSql);

                string xmlString = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                // Only row data is copied, without column definitions, so a DataTable named Data
                // must already exist on the form to receive it.
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xmlString);
            }
            finally
            {
                // This runs even when the query fails, so the form is always unfrozen and shown.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
