/*
 * Builds a report of orders chosen by DocEntry. The constructor stores SQL whose IN clause holds
 * an @List placeholder. InitializeForm fills that placeholder from ListOfDocEntrys, runs the query
 * into a new data table named Query, and copies the rows into the form's existing Data table.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new string[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, Core.BaseLayer.RequiredLicenceType.MANUFACTURING, Core.BaseLayer.RequiredLicenceType.API)]
    class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(SAPbouiCOM.Application application) : base(application)
        {
            // Each order row joins its item master record and the revision row matching both item
            // code and revision code; inner joins drop orders that lack either match.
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

                QueryManager qm = new QueryManager()
                {
                    CommandText = query
                };

                // ListOfDocEntrys is read here, so it must be set before InitializeForm runs.
                qm.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));

                var sqltouse = qm.GetPreparedSQL();
                dt.ExecuteQuery(sqltouse);
                // Rows move as XML without column definitions, so the Data table must already have
                // columns matching the eight selected fields.
                var dataString = dt.SerializeAsXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, dataString);
            }
            finally
            {
                // Unfreezing and showing in finally keeps the form usable even if the query or
                // load fails.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
