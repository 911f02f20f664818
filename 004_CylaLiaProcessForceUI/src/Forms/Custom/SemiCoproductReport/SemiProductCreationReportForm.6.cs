/*
 * Fills a report form with rows for a set of DocEntry values. The constructor stores a SQL query
 * that joins each header row to its item name and revision description. InitializeForm runs that
 * query into a new "Query" data table and copies only its data into the form's "Data" table. The
 * form is unfrozen and shown even if the query fails.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.Development, RequiredLicenceType.BusinessOne)]
    internal partial class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // QueryManager replaces @List with the IN-list text. The inner joins drop any document
            // whose item, or whose revision and parent item pair, has no matching row.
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
                var dt = form.DataSources.DataTables.Add("Query");
                QueryManager q = new QueryManager();
                q.CommandText = query;
                q.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));
                var sql = q.GetPreparedSQL();
                dt.ExecuteQuery(sql);

                // Only data is copied, not column definitions, so the "Data" table's columns must
                // already match the query's columns in order and type.
                var serializedxml = dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, serializedxml);
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
