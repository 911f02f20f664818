/*
 * Builds a report of chosen documents. The constructor stores a SQL query, and InitializeForm runs
 * it into a scratch data table and then copies the rows into the form's Data table. The query
 * joins @DORBEFEN_OMOR rows with item names from OITM and descriptions from @DORBEFEN_IDT1,
 * matched on revision and parent item. The rows are limited to the DocEntry values in
 * ListOfDocEntrys. The form is unfrozen and shown whether or not loading succeeds.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using IDataSource = CylaLia.Core.UI.DataSources;
namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("DORBEFEN_SemiRpt", @"UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.SemiProducts)]
    partial class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application) : base(application)
        {
             // The @List placeholder sits inside an IN clause and is filled in later from
             // ListOfDocEntrys.
             query = @"select
t0.""DocEntry"",t0.""DocNum"",t0.""U_ItemCode"",t1.""ItemName"",t0.""U_Revision"",t2.""U_Description"" ,t0.""U_Quantity"",t0.""U_RequiredDate""

 from ""@DORBEFEN_OMOR"" t0 
 inner join oitm t1 on t0.""U_ItemCode""=t1.""ItemCode""
 inner join ""@DORBEFEN_IDT1"" t2 on t0.""U_Revision""=t2.""U_Code"" and T0.""U_ItemCode""=t2.""U_ParentItemCode""
 where t0.""DocEntry"" in (@List)
";
        }
       
        [Log]
        public override void InitializeForm(Form @form)
        {
            try
            {
                
                // 1. table object
                var dt = @form.DataSources.DataTables.Add("Query");

                var qm = new QueryManager()
                {
                    CommandText = query
                };

                // ListOfDocEntrys is read here, so it must already hold the wanted DocEntry values
                // when the form initializes.
                qm.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));


                // 3. fill DataTable object created in step 1
                string commandText = qm.GetPreparedSQL();
                dt.ExecuteQuery(commandText);

                // 4. set table object generated into form data source
                var xmlData = dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                // Data-only XML carries rows without column definitions, so the Data table's own
                // columns receive the eight selected fields.
                @form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xmlData);

            }
            finally
            {
                @form.Freeze(false);
                @form.Visible = true;
            }
        }
    }
}
