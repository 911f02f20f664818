/*
 * Fills the QCTR form's data table QCTRDT with one row per record from the recordset that
 * FormDataHolder returns for "getQCTRepData". Each row copies the record's DocEntry and several U_
 * fields into fixed columns. A static constructor maps the QCTno column to a translation message
 * key.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.FA;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.FormSearch;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database.TableAndFields;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlReport.QctResult
{
    /// <summary>
    /// The form opens only with the quality-management or enterprise licence listed here, for the
    /// form type DORBEFEN_QCTR.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/QualityControl/QualityControlReport/QctResult/DORBEFEN_QctResultForm.xml", new string[] { "DORBEFEN_QCTR" }, RequiredLicenceType.QualityManagement, RequiredLicenceType.Enterprise)]
    class QctResultForm : AbstractFormInitializer
    {
        public QctResultForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // The loop is bounded by RecordCount and advanced by MoveNext, so row i receives
            // record i. For example, 3 records produce rows 0, 1 and 2.
            SAPRecordset recordSet = FormDataHolder.GetResource("getQCTRepData", "getQCTRepData");
            var dataTable = form.DataSources.DataTables.Item("QCTRDT");
            for (int i = 0; i < recordSet.RecordCount; i++)
            {
                // SetValue writes to index i, so a new row and its record line up when QCTRDT
                // starts with no rows.
                dataTable.Rows.Add();
                dataTable.SetValue("QCTno", i, recordSet.Fields.Item("DocEntry").Value);
                dataTable.SetValue("TestProt", i, recordSet.Fields.Item("U_TestProtocolNo").Value);
                dataTable.SetValue("ItemCode", i, recordSet.Fields.Item("U_ItemCode").Value);
                dataTable.SetValue("RevCode", i, recordSet.Fields.Item("U_RevCode").Value);
                dataTable.SetValue("PrjCode", i, recordSet.Fields.Item("U_PrjCode").Value);
                dataTable.SetValue("WhsCode", i, recordSet.Fields.Item("U_WhsCode").Value);
                dataTable.SetValue("InsCode", i, recordSet.Fields.Item("U_InsCode").Value);
                // Without MoveNext, every row would get the first record's values.
                recordSet.MoveNext();
            }
        }
        // This runs once for the type, before first use. It fills the inherited mapping so that
        // the QCTno column is tied to the message key QCTReportNoColumn.
        static QctResultForm()
        {
            columnNameToTranslationMessageMapping = new Dictionary<string, string>
            {
                { "QCTno", "QCTReportNoColumn" }
            };
        }

        // These nested classes only declare empty constructors for DataSources, DataTables,
        // Properties and Columns.
        internal class DataSources
        {
            public DataSources()
            { }

            internal class DataTables
            {
                public DataTables()
                { }

                internal class Properties
                {
                    public Properties()
                    { }

                    internal class Columns
                    {
                        public Columns()
                        { }
                    }
                }
            }
        }
    }
}
