/*
 * Shows a report of chosen @DORBEFEN_OMOR documents with their item name and revision description.
 * The constructor stores a SQL text whose @List placeholder InitializeForm fills with an IN list
 * built from ListOfDocEntrys. The query runs into a new Query data table, whose rows are copied as
 * XML into the form's Data table.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using SAPbouiCOM;

    [LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new string[]
    { Resources.Util.Constants.PERMISSION_PREFIX + "SEMI_CREA_RPT", "3", }, RequiredLicenceType.QualityPF, RequiredLicenceType.CorePF)]
    partial class SemiProductCreationReportForm : AbstractFormInitializer
    {

        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // Both joins are inner joins, so a document is left out if its item is not in OITM or
            // its revision has no IDT1 row for the same parent item.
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
                var oDataTable = form.DataSources.DataTables.Add("Query");

                QueryManager qm = new QueryManager()
                {
                    CommandText = query
                };
                qm.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));


                string sqlQuery = qm.GetPreparedSQL();

                oDataTable.ExecuteQuery(sqlQuery);

                string cols = oDataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                // Only data is copied, so the Data table must already have matching columns from
                // the form XML.
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly,
                                                                           cols);
            }
            finally
            {
                // Placed in finally so the form is unfrozen and shown even when the query or the
                // copy fails.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
