/*
 * Fills the semi-product creation report. It turns ListOfDocEntrys into an IN list, runs the query
 * into a scratch "Query" data table, and then copies the resulting rows into the form's "Data"
 * table. ListOfDocEntrys must be set before InitializeForm runs, because the query is built from
 * it.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.CostAccounting;
namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new string[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.Professional, RequiredLicenceType.Core)]
    internal partial class SemiProductCreationReportForm : AbstractFormInitializer
    {
        // Rows come from @DORBEFEN_OMOR, joined to OITM for the item name and to @DORBEFEN_IDT1 on
        // both revision code and parent item for the description. Because these are inner joins, a
        // document without either match is dropped.
        private string query = @"select
t0.""DocEntry"",t0.""DocNum"",t0.""U_ItemCode"",t1.""ItemName"",t0.""U_Revision"",t2.""U_Description"" ,t0.""U_Quantity"",t0.""U_RequiredDate""

 from ""@DORBEFEN_OMOR"" t0 
 inner join oitm t1 on t0.""U_ItemCode""=t1.""ItemCode""
 inner join ""@DORBEFEN_IDT1"" t2 on t0.""U_Revision""=t2.""U_Code"" and T0.""U_ItemCode""=t2.""U_ParentItemCode""
 where t0.""DocEntry"" in (@List)
";

        public SemiProductCreationReportForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                DataTable dtSource = form.DataSources.DataTables.Add("Query");
                QueryManager queryManager = new QueryManager
                {
                    CommandText = query
                };
                // The document entries are the ones the caller set. The generated IN statement
                // replaces the @List placeholder.
                queryManager.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));
                string preparedSQL = queryManager.GetPreparedSQL();
                #region data
                dtSource.ExecuteQuery(preparedSQL);
                // Only the data is serialized, so the "Data" table's columns are expected to line
                // up with the query's eight columns.
                string xml = dtSource.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);
                #endregion
            }
            finally
            {
                // This runs even when the query fails, so the form is unfrozen and shown in every
                // case.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
