/*
 * Builds a report form that lists DORBEFEN_OMOR documents with their item names and revision
 * descriptions, limited to a set of document entries. The constructor stores the SQL text.
 * InitializeForm runs that text in a scratch table and copies its rows into the form's Data table.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using SAPbouiCOM;

    [LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new string[] {
        "DORBEFEN_SEMI_CREA_RPT",
        "3"}, RequiredLicenceType.ProcessForceCustom, RequiredLicenceType.ProcessForceBase)]
    internal class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application)
            : base(application)
        {
            // Revisions are joined on both code and parent item code, so a row appears only when
            // the revision belongs to that item.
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
                var formDT = form.DataSources.DataTables.Add("Query");

                var qm = new QueryManager();
                qm.CommandText = query;
                // ListOfDocEntrys is turned into the text that replaces @List, and GetPreparedSQL
                // yields the final statement.
                qm.AddParameter("List", QueryManager.GenerateSqlInStatment<int>(ListOfDocEntrys));

                var sqlQuery = qm.GetPreparedSQL();
                formDT.ExecuteQuery(sqlQuery);

                // Only the rows are serialized, so they load into the Data table's existing
                // columns.
                var XMLdata = formDT.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, XMLdata);
            }
            finally
            {
                // This runs even if the query fails, so the form is still unfrozen and shown.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
