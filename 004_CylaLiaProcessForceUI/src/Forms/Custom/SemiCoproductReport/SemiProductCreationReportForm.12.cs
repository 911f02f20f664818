/*
 * Lists selected semi-product creation documents. The constructor stores a SQL template, and
 * initialization fills its @List placeholder from ListOfDocEntrys. It then runs the query into a
 * new Query data table and copies the rows into the form's Data table. Unfreezing and showing sit
 * in a finally block, so the form appears even if the query fails.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    using System.Collections.Generic;
    using System.Linq;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [LoadForm("DORBEFEN_SemiRpt", @"UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new string[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.PF_REPORTS, RequiredLicenceType.PF_RUNTIME)]
    class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // The inner joins keep a document only if its item exists in oitm and a @DORBEFEN_IDT1
            // row matches both its revision and its parent item code.
            query = @"select
t0.""DocEntry"",t0.""DocNum"",t0.""U_ItemCode"",t1.""ItemName"",t0.""U_Revision"",t2.""U_Description"" ,t0.""U_Quantity"",t0.""U_RequiredDate""

 from ""@DORBEFEN_OMOR"" t0 
 inner join oitm t1 on t0.""U_ItemCode""=t1.""ItemCode""
 inner join ""@DORBEFEN_IDT1"" t2 on t0.""U_Revision""=t2.""U_Code"" and T0.""U_ItemCode""=t2.""U_ParentItemCode""
 where t0.""DocEntry"" in (@List)
";
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                DataTable dtData = form.DataSources.DataTables.Add("Query");
                
                
                var queryManager = new QueryManager()
                {
                    CommandText = query,
                };
                queryManager.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));

                string sql = queryManager.GetPreparedSQL();

                dtData.ExecuteQuery(sql);
                // Only rows are serialized, not column definitions, so the Data table's columns
                // must line up with the query's column names for the load to fill them.
                var xml = dtData.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);


                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
