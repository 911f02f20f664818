/*
 * Fills the semi-product creation report form with header rows for a chosen set of documents. The
 * constructor stores a SQL template. InitializeForm replaces its @List placeholder with an IN list
 * built from ListOfDocEntrys, runs the query into a scratch table, and copies the rows into the
 * form's Data table.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new string[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.SemiProducts, RequiredLicenceType.PF)]
    internal class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // Inner joins add the item name from the item master and the revision description,
            // matched on both revision code and parent item. Headers without either match are
            // dropped.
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
                QueryManager queryManager = new QueryManager { CommandText = query };
                queryManager.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));
                var preparedSQL = queryManager.GetPreparedSQL();

                dataTable.ExecuteQuery(preparedSQL);

                // Data-only XML carries rows without column definitions, so the Data table must
                // already have columns matching the query's.
                var xmlString = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);

                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xmlString);
            }
            finally
            {
                // Unfreezing and showing sit in finally so the form appears even if the query or
                // the copy fails.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
