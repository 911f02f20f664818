/*
 * Lists chosen @DORBEFEN_OMOR documents with item names and revision descriptions. The constructor
 * stores the SQL. InitializeForm runs it into a scratch table, copies the rows into the form's
 * Data table, and then unfreezes and shows the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.Routings;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LogTrace()]
    [LoadForm(FormType: "DORBEFEN_SemiRpt", XmlData: "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", AssociatedMenuUIDs: new string[] { "DORBEFEN_SEMI_CREA_RPT", "3" })]
    class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // The inner joins drop any document that has no oitm row, or no IDT1 row for its
            // revision and parent item. The @List placeholder is filled in InitializeForm.
            query = @"select
t0.""DocEntry"",t0.""DocNum"",t0.""U_ItemCode"",t1.""ItemName"",t0.""U_Revision"",t2.""U_Description"" ,t0.""U_Quantity"",t0.""U_RequiredDate""

 from ""@DORBEFEN_OMOR"" t0 
 inner join oitm t1 on t0.""U_ItemCode""=t1.""ItemCode""
 inner join ""@DORBEFEN_IDT1"" t2 on t0.""U_Revision""=t2.""U_Code"" and T0.""U_ItemCode""=t2.""U_ParentItemCode""
 where t0.""DocEntry"" in (@List)
";
        }
        [LogTrace()]
        public override void InitializeForm(Form form)
        {
            try
            {
                DataTable dataTable = form.DataSources.DataTables.Add("Query");
                QueryManager queryManager = new QueryManager()
                {
                    CommandText = query
                };
                // ListOfDocEntrys becomes the in-list bound to List, so only those DocEntry values
                // are selected.
                queryManager.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));

                string preparedSQL = queryManager.GetPreparedSQL();
                dataTable.ExecuteQuery(preparedSQL);
                // Only row data is serialized, so Data must already define columns matching the
                // eight selected ones.
                string serializedXML = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, serializedXML);
            }
            finally
            {
                // This runs even when the query fails, so the form still ends unfrozen and
                // visible.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
