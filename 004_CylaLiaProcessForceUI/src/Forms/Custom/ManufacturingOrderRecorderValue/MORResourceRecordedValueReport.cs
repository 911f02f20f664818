/*
 * Fills a report grid when the form is set up. InitializeForm runs one parameterised query into a
 * scratch DataTable, with the query chosen by database type. It copies the rows into the form's
 * Data table only when the first row has a usable U_PrpCode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRecorderValue
{
    [LoadForm("DORBEFEN_MorRsRvRpt", @"UI\Forms\Custom\ManufacturingOrderRecorderValue\MORResourceRecordedValueReportForm.xml",
        new String[] { "DORBEFEN_MORRsRecRep", "3" },
        RequiredLicenceType.ReportButtons, RequiredLicenceType.PlannedManufacturingOrderPro)]
    [Log]
    public partial class MORResourceRecordedValueReport : AbstractFormInitializer
    {
        public MORResourceRecordedValueReport(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            DataTable dt = form.DataSources.DataTables.Add("Query");
            var queryManager = new Core.DI.Database.QueryManager();

            ((SAPbouiCOM.ComboBoxColumn)((SAPbouiCOM.Grid)form.Items.Item("Rpt").Specific).Columns.Item("U_PrpConType")).DisplayType = BoComboDisplayType.cdt_Description;

            // The HANA text is used only when the connection reports SAP HANA; any other database
            // gets the other query.
            queryManager.CommandText = (Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.SAP_HANA) ? HANAQuery : Query;
            queryManager.AddParameter("DocEntry", DocEntry);
            queryManager.AddParameter("RtgOprCode", RtgOprCode);
            queryManager.AddParameter("RtgOprRsc", RtgOprRsc);

            // The parameters are merged into the SQL text here, because DataTable.ExecuteQuery
            // takes a plain string.
            var preparedSql = queryManager.GetPreparedSQL();
            dt.ExecuteQuery(preparedSql);

            if (dt.Rows.Count > 0)
            {
                var value = dt.GetValue("U_PrpCode", 0).ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    // An empty result, an empty first U_PrpCode or a value of "0" all leave Data
                    // unchanged.
                    if (!string.Equals(value, "0"))
                    {
                        // Only data rows are moved, so the Data table keeps the columns already
                        // defined on it.
                        var xml = dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                        form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xml);
                    }
                }
            }
        }
    }
}
