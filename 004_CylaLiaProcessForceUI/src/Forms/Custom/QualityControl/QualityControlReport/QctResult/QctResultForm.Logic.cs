/*
 * Fills the form's QCTRDT data table from a recordset that FormDataHolder keeps under
 * "getQCTRepData", copying seven fields of each record into one new table row. A static
 * constructor maps the QCTno column to the "QCTReportNoColumn" translation message. The nested
 * DataSources classes are empty.
 */
using CylaLia.Core.UI.Forms;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlReport.QctResult
{
	//This must be internal!
	[LoadForm("UI/Forms/Custom/QualityControl/QualityControlReport/QctResult/DORBEFEN_QctResultForm.xml", "DORBEFEN_QCTR", RequiredLicenceType.Mrp)]
	internal class QctResultForm : AbstractFormInitializer
	{
		public QctResultForm(SAPbouiCOM.Application application) : base(application)
		{
		}
		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			SAPRecordset recQCTR;
			SAPbouiCOM.DataTable dtQCTR;
			int intCnt;
			int i;

			// Reads the resource stored under this name and key, and the cast requires it to be a
			// SAPRecordset.
			recQCTR = (SAPRecordset)FormDataHolder.GetResource("getQCTRepData", "getQCTRepData");
			dtQCTR = form.DataSources.DataTables.Item("QCTRDT");
			intCnt = recQCTR.RecordCount;

			// Runs RecordCount times with i from 0 to count-1. For example, 3 records give rows 0,
			// 1 and 2, and zero records add no rows.
			for (i = 0; i <= intCnt - 1; i++)
			{
				// Each pass adds one row, so index i matches the current record only when the
				// table starts empty.
				dtQCTR.Rows.Add(1);
				dtQCTR.SetValue("QCTno", i, recQCTR.Fields.Item("DocEntry").Value);
				dtQCTR.SetValue("TestProt", i, recQCTR.Fields.Item("U_TestProtocolNo").Value);
				dtQCTR.SetValue("ItemCode", i, recQCTR.Fields.Item("U_ItemCode").Value);
				dtQCTR.SetValue("RevCode", i, recQCTR.Fields.Item("U_RevCode").Value);
				dtQCTR.SetValue("PrjCode", i, recQCTR.Fields.Item("U_PrjCode").Value);
				dtQCTR.SetValue("WhsCode", i, recQCTR.Fields.Item("U_WhsCode").Value);
				dtQCTR.SetValue("InsCode", i, recQCTR.Fields.Item("U_InsCode").Value);
				// Moves the cursor on, and without it every row would get the first record's
				// values.
				recQCTR.MoveNext();
			}
		}

		static QctResultForm()
		{
			// Set once for the type, before any instance exists.
			columnNameToTranslationMessageMapping = new Dictionary<string, string>() { { "QCTno", "QCTReportNoColumn" } };
		}

		internal class DataSources
		{
			internal class DataTables
			{
				internal class Properties
				{
					internal class Columns
					{
					}
				}
			}
		}

	}
}
