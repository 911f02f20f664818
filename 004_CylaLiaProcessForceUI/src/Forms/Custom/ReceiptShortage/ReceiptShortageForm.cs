/*
 * Fills the "dataView" grid with shortage rows for the pick receipt held in the
 * "DORBEFEN_PickReceipt" form resources. InitializeForm runs the table-function query with the
 * company date and the receipt's DocEntry. For each recordset row it appends a grid row, copies
 * every listed column into it through SetDataRow and SetDataColumn, and numbers its row header.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using DataTable = SAPbouiCOM.DataTable;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReceiptShortage
{
    [LoadForm(__FORM_TYPEEX, __PATHTOXML_UI_FORMS, new[] { "ReceiptShortage" }, RequiredLicenceType.ProcessForceProduction, RequiredLicenceType.ProcessForce)]
	class ReceiptShortageForm : AbstractFormInitializer
	{
		private const string __FORM_TYPEEX = "DORBEFEN_ReceiptShortage";
		private const string __PATHTOXML_UI_FORMS = "UI/Forms/Custom/ReceiptShortage/ReceiptShortage.xml";

		private string _receiptShortageQuery;
		private List<string> _columnNames;

		public ReceiptShortageForm(Application application) : base(application)
		{
			// The first placeholder takes the company date as yyyyMMdd and the second the pick
			// receipt DocEntry; neither is quoted.
			_receiptShortageQuery = "SELECT * FROM \"DORBEFEN_ReceiptShortage\"({0}, {1})";
			// Each name must exist both as a recordset field and as a grid DataTable column,
			// because SetDataColumn uses it for both.
			_columnNames = new List<string>()
			{
				"ItemCode",				
				"ItemName",
				"Required",
				"WhsCode",
				"OnHandWhs",
				"Shortage",
				"OnHand",
			};
		}

		[Log]
		public override void InitializeForm(Form form)
		{
			try
			{
				form.Freeze(true);
				var pickReceipt = FormDataHolder.GetResource("DORBEFEN_PickReceipt", "pickReceipt") as IPickReceipt;
				DateTime companyDateTime = ConnectionHolder.GetCompanyDate();
				string companyDateInGoodFormat = companyDateTime.ToString("yyyyMMdd");
				using (CTRecordset rs = QueryManager.CreateRecordset())
				{
					rs.DoQuery(string.Format(_receiptShortageQuery, companyDateInGoodFormat, pickReceipt.DocEntry));
					var gridItem = form.Items.Item("dataView").Specific as Grid;
					var rowHeaders = gridItem.RowHeaders;
					// The header column is titled "#", so the numbers set for each row read as row
					// counts.
					rowHeaders.TitleObject.Caption = "#";
					var dt = gridItem.DataTable;
					int rsCount = rs.RecordCount;
					for (int i = 0; i < rsCount; i++)
					{
						dt.Rows.Add();
						SetDataRow(rs, dt);
						// Row headers are 1-based: the first data row, index 0, shows "1".
						rowHeaders.SetText(i, (i + 1).ToString());

						rs.MoveNext();
					}
					form.Freeze(false);
					form.Visible = true;
                }		
			}
			catch
			{
				throw;
			}
		}

		private void SetDataRow(CTRecordset rs, DataTable dt)
		{
			foreach (string column in _columnNames)
			{
				SetDataColumn(column, rs, dt);
			}
		}

		private void SetDataColumn(string column, CTRecordset rs, DataTable dt)
		{
			var value = rs.Fields.Item(column).Value;
			// Writes into the last grid row, which is the one InitializeForm appended just before
			// calling SetDataRow.
			dt.SetValue(column, dt.Rows.Count - 1, value);
		}
	}
}
