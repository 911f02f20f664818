/*
 * Fills the semi-product creation report form with rows for a set of document entries. The
 * constructor sets the SQL text. InitializeForm puts ListOfDocEntrys into that text, runs it into
 * a new data table and copies the rows into the form's Data table, then shows the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;
namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new string[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.PP, RequiredLicenceType.StandardForms)]
    class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // The inner joins keep only documents whose item exists in OITM and whose revision
            // matches an IDT1 row for the same parent item. For example, an entry whose revision
            // has no such row is left out of the report.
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
                {
                    // Create Data Source
                    DataTable dataTable = form.DataSources.DataTables.Add("Query");

                    QueryManager queryManager = new QueryManager
                    {
                        CommandText = query
                    };

                    queryManager.AddParameter("List", CylaLia.Core.DI.Database.QueryManager.GenerateSqlInStatment(ListOfDocEntrys));
                    string preparedQuery = queryManager.GetPreparedSQL();

                    dataTable.ExecuteQuery(preparedQuery);

                    // Only the rows are serialized and loaded, so the receiving Data table
                    // supplies the column definitions.
                    string resultXml = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);

                    // Set Data Source on Form
                    form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, resultXml);
                }
            }
            finally
            {
                // This runs even if the query fails, so the form is unfrozen and shown before the
                // exception propagates.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
