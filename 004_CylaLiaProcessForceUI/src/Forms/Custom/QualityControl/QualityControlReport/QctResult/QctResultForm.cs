/*
 * Fills the form's "QCTRDT" data table from the recordset held under "getQCTRepData", adding one
 * row per record and copying twelve fields into named columns. The static constructor pairs the
 * "QCTno" column with a translation message key. The nested DataSources classes hold no members.
 */
using CylaLia.Core.Common;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Logging;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Formatter;
using CylaLia.ProcessForce.Data.Enumerators;
using CylaLia.ProcessForce.UI.Tools.FormColumnSetting;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlReport.QctResult
{
    /// <summary>
    /// Loads the form definition under the type "DORBEFEN_QCTR" and requires both the QualityControl
    /// and the Basic licence types.
    /// </summary>
    [LoadForm("DORBEFEN_QCTR", "UI/Forms/Custom/QualityControl/QualityControlReport/QctResult/DORBEFEN_QctResultForm.xml", new string[] { "DORBEFEN_QCTR" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Basic)]
    partial class QctResultForm : AbstractFormInitializer
    {
        static QctResultForm()
        {
            // The "QCTno" column is listed with the message key "QCTReportNoColumn" in
            // columnNameToTranslationMessageMapping.
            columnNameToTranslationMessageMapping = new Dictionary<string, string>() { { "QCTno", "QCTReportNoColumn" } };
        }

        public QctResultForm(SAPbouiCOM.Application application) : base(application) { }

        // The nested classes mirror the path form.DataSources.DataTables.Properties.Columns but
        // declare nothing besides constructors.
        internal class DataSources
        {
            public DataSources() { }
            internal class DataTables
            {
                public DataTables() { }
                internal class Properties
                {
                    public Properties() { }
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
            }
        }

        // Reads the recordset from its current position and walks it forward once, writing each
        // record into a new row of the data table.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            SAPRecordset sAPRecordset = FormDataHolder.GetResource("getQCTRepData", "getQCTRepData");
            var resultsTable = form.DataSources.DataTables.Item("QCTRDT");
            // The record count is read once before the loop, so the loop runs exactly that many
            // times; a count of zero adds no rows.
            var numberOfRecords = sAPRecordset.RecordCount;
            for (var i = 0; i < numberOfRecords; i++)
            {
                // Values go to index i, so each one lands in the row just added only when the
                // table starts with no rows.
                resultsTable.Rows.Add();
                resultsTable.SetValue("QCDocNum", i, sAPRecordset.Fields.Item("DocNum").Value);
                // The report number column takes the entry key (DocEntry), while QCDocNum above
                // takes the document number.
                resultsTable.SetValue("QCTno", i, sAPRecordset.Fields.Item("DocEntry").Value);
                resultsTable.SetValue("TestProt", i, sAPRecordset.Fields.Item("U_TestProtocolNo").Value);
                resultsTable.SetValue("ItemCode", i, sAPRecordset.Fields.Item("U_ItemCode").Value);
                resultsTable.SetValue("RevCode", i, sAPRecordset.Fields.Item("U_RevCode").Value);
                resultsTable.SetValue("PrjCode", i, sAPRecordset.Fields.Item("U_PrjCode").Value);
                resultsTable.SetValue("WhsCode", i, sAPRecordset.Fields.Item("U_WhsCode").Value);
                resultsTable.SetValue("InsCode", i, sAPRecordset.Fields.Item("U_InsCode").Value);
                resultsTable.SetValue("CreDate", i, sAPRecordset.Fields.Item("U_Created").Value);
                resultsTable.SetValue("ItmName", i, sAPRecordset.Fields.Item("U_ItemName").Value);
                resultsTable.SetValue("Batch", i, sAPRecordset.Fields.Item("U_Batch").Value);
                resultsTable.SetValue("SampleSize", i, sAPRecordset.Fields.Item("U_SampleSize").Value);
                // Without this step every row would repeat the first record's values.
                sAPRecordset.MoveNext();
            }
        }
    }
}
