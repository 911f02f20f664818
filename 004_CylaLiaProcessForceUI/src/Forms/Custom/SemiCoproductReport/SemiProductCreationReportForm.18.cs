/*
 * Fills the semi-product creation report form with manufacturing order rows for a set of document
 * entries. The constructor stores SQL with an @List placeholder. InitializeForm fills that
 * placeholder from ListOfDocEntrys, runs the query into a scratch data table and copies its rows
 * into the form's Data table, so ListOfDocEntrys must be set before the form is initialized.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core17.Logging;
using CylaLia.ProcessForce.Core.Licence;
using CylaLia.ProcessForce.Core.Logging;
using CylaLia.ProcessForce.Models;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Xml;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport {
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_SemiRpt", "UI/Forms/Custom/SemiCoproductReport/DORBEFEN_SemiCoproductCreationReport.xml", new string[] { "DORBEFEN_SEMI_CREA_RPT", "3" }, RequiredBaseType.ManufacturingEdition, RequiredLicenceType.Manufacturing)]
    [Log(AttributeExclude = true)]
    internal class SemiProductCreationReportForm : AbstractFormInitializer {
        public SemiProductCreationReportForm(Application application) : base(application) {
            // Each order header is joined to the item master for its name, and to the revision
            // rows that match both the revision code and the parent item for its description.
            query = @"select
t0.""DocEntry"",t0.""DocNum"",t0.""U_ItemCode"",t1.""ItemName"",t0.""U_Revision"",t2.""U_Description"" ,t0.""U_Quantity"",t0.""U_RequiredDate""

 from ""@DORBEFEN_OMOR"" t0 
 inner join oitm t1 on t0.""U_ItemCode""=t1.""ItemCode""
 inner join ""@DORBEFEN_IDT1"" t2 on t0.""U_Revision""=t2.""U_Code"" and T0.""U_ItemCode""=t2.""U_ParentItemCode""
 where t0.""DocEntry"" in (@List)
";
        }

        [LogAttribute(AttributeExclude = false)]
        public override void InitializeForm(Form form) {
            try {
                var dataTable = form.DataSources.DataTables.Add("Query");

                QueryManager queryManager = new QueryManager() {
                    CommandText = query
                };
                // The in-list built from ListOfDocEntrys replaces @List when the prepared SQL is
                // generated.
                queryManager.AddParameter("List", QueryManager.GenerateSqlInStatment(ListOfDocEntrys));
                var preparedQuery = queryManager.GetPreparedSQL();
                dataTable.ExecuteQuery(preparedQuery);
                // Data-only serialization carries rows without column definitions, so the Data
                // table's columns must line up with the selected columns.
                var Xml = dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);

                form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, Xml);
            } finally {
                form.Freeze(false);
                form.Visible = true;
            }
        }
    }
}
