/*
 * Fills the report form's "Data" table with recorded values for one document entry and routing
 * operation. It runs a query chosen for the connected database type and copies the rows only when
 * the first row carries a real property code.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbobsCOM;
using SAPbouiCOM;
using System.Data;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRecorderValue
{
    [LoadForm("DORBEFEN_MorOpRvRpt", @"UI\Forms\Custom\ManufacturingOrderRecorderValue\MOROperationRecordedValueReportForm.xml", new string[] { "DORBEFEN_MOROpRecRep", "3" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForceTrial)]
    public partial class MOROperationRecordedValueReport : AbstractFormInitializer
    {
        public MOROperationRecordedValueReport(SAPbouiCOM.Application application) : base(application)
        { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            var dt = form.DataSources.DataTables.Add("Query");
            var qm = new QueryManager();
            (((SAPbouiCOM.Grid)form.Items.Item("Rpt").Specific).Columns.Item("U_PrpConType") as SAPbouiCOM.ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;
            // HANA connections need their own SQL text; every other database type uses Query.
            qm.CommandText = CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.HANADB ? HANAQuery : Query;
            qm.AddParameter("DocEntry", DocEntry);
            qm.AddParameter("RtgOprCode", RtgOprCode);

            // Parameters are substituted into the text here, so they must be added before this
            // call.
            string sql = qm.GetPreparedSQL();

            dt.ExecuteQuery(sql);
            if (dt.Rows.Count > 0)
            {
                var propCode = dt.GetValue("U_PrpCode", 0).ToString();
                // Only the first row is checked: an empty or "0" code leaves "Data" as it was.
                if (!string.IsNullOrEmpty(propCode) && propCode != "0")
                {
                    // Data-only XML holds rows without column definitions, so "Data" must already
                    // declare matching columns.
                    var xmlString = dt.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                    form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, xmlString);
                }
            }
        }
    }
}
