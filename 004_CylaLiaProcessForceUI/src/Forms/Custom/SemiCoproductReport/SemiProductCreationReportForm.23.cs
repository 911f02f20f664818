/*
 * Builds a report over @DORBEFEN_OMOR documents. The constructor stores SQL that joins each
 * document to its item name and to its revision's description. InitializeForm runs that SQL for
 * the entries in ListOfDocEntrys and copies the rows into the form's Data table.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Models.Internal;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport
{
    [LoadForm("UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", "DORBEFEN_SEMI_CREA_RPT", "3", formLicence: RequiredLicenceType.lcServiceManagment)]
    class SemiProductCreationReportForm : AbstractFormInitializer
    {
        public SemiProductCreationReportForm(Application application) : base(application)
        {
            // Inner joins drop any document whose item, or whose item and revision pair, has no
            // match. The @List placeholder is filled by the QueryManager parameter below.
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
                // The Query table is a scratch table that only runs the SQL. Its rows reach the
                // Data table by XML serialization.
                DataTable datatable = form.DataSources.DataTables.Add("Query");
                var fillRulesTableQueryManager = new QueryManager
                {
                    CommandText = query
                };
                fillRulesTableQueryManager.AddParameter("List",QueryManager.GenerateSqlInStatment(ListOfDocEntrys));
                var commandString = fillRulesTableQueryManager.GetPreparedSQL();
                datatable.ExecuteQuery(commandString);
                var tableString = datatable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                // Only data rows are loaded, so the Data table defined in the form XML must
                // already have columns that match the query's columns.
                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, tableString);
            }
            finally
            {
                // The finally block unfreezes and shows the form even if the query or the load
                // throws.
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
