/*
 * Fills a report form with rows from @DORBEFEN_OMOR whose DocEntry is in ListOfDocEntrys. The
 * constructor stores the SQL. InitializeForm puts the DocEntry list into that SQL, runs it into a
 * new DataTable, and copies the rows as XML into the form's Data table.
 */
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredLicenceType.Extended, RequiredLicenceType.Basic)]

    class SemiProductCreationReportForm : AbstractFormInitializer
    {

        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // @List is a placeholder that QueryManager replaces with the generated IN list. The
            // inner joins drop any header row whose item, or whose revision and parent item pair,
            // has no match.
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
                DataTable dt = form.DataSources.DataTables.Add("Query");
                QueryManager qManager = new QueryManager()
                {
                    CommandText = query
                };
                qManager.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));

                // GetPreparedSQL returns the command text after the @List parameter has been
                // substituted. ExecuteQuery then runs that finished string.
                var sqlToPareAfterReplaceParameters = qManager.GetPreparedSQL();
                dt.ExecuteQuery(sqlToPareAfterReplaceParameters);
                
                // The rows are moved as data-only XML, so they load into Data under Data's own
                // column definitions. Those columns must line up with the selected ones.
                string xml = dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);
            }
            finally
            {
                // Because this sits in finally, a failed query still leaves the form unfrozen and
                // visible.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
