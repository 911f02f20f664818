/*
 * Fills the recorded values report form for one document entry. The query text depends on the
 * database type, and the results are copied into the form's "Data" table only when the first row
 * carries a usable U_PrpCode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRecorderValue
{
    [LoadForm("DORBEFEN_MorOpBindRvRpt", "UI\\Forms\\Custom\\ManufacturingOrderRecorderValue\\MOROOperationBindingsRecordedValuesReportForm.xml", new[] { "DORBEFEN_MOROpBindRecRep", "3" }, RequiredLicenceType.RecordedValues, RequiredLicenceType.Base)]
    [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public | MulticastAttributes.Protected)]
    internal partial class MOROOperationBindingsRecordedValuesReport : AbstractFormInitializer
    {
        public MOROOperationBindingsRecordedValuesReport(Application application) : base(application) { }

        // Everything is first loaded into a scratch "Query" table, and the "Data" table is only
        // filled after the result is checked.
        public override void InitializeForm(Form form)
        {        
            var table = form.DataSources.DataTables.Add("Query");

            var queryManager = new QueryManager();
            
            (((Grid)form.Items.Item("Rpt").Specific).Columns.Item("U_PrpConType") as ComboBoxColumn).DisplayType = BoComboDisplayType.cdt_Description;

            // An HDB connection uses HANAQuery; any other database type uses Query.
            queryManager.CommandText = ConnectionHolder.DbType == Core.Connection.DatabaseType.HDB ? HANAQuery : Query;
            queryManager.AddParameter("DocEntry", DocEntry);
            
            var query = queryManager.GetPreparedSQL();
            table.ExecuteQuery(query);

            // With no rows, "Data" is left unchanged.
            if (table.Rows.Count > 0)
            {
                string prpcode = table.GetValue("U_PrpCode", 0).ToString();

                // For example, a U_PrpCode of "" or "0" leaves "Data" unchanged, while "7" copies
                // the rows.
                if (!(string.IsNullOrEmpty(prpcode) || prpcode == "0"))
                {
                    // Only the row data is serialized, so "Data" keeps its own column layout.
                    var doument = table.SerializeAsXML(BoDataTableXmlSelect.dxs_DataOnly);
                    form.DataSources.DataTables.Item("Data").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, doument);
                }
            }
        }
    }
}
