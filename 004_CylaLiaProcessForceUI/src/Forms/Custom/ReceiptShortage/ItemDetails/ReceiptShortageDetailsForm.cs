/*
 * Fills the "dataView" grid with shortage detail rows for one item of the pick receipt held in the
 * "DORBEFEN_PickReceipt" form resources. InitializeForm builds the table-function query from the
 * company date, the receipt's DocEntry and the escaped item code. It then adds one grid row per
 * recordset row, and SetDataRow with SetDataColumn copies the listed columns into that row.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReceiptShortage.ItemDetails
{
    [LoadForm(__FORM_TYPEEX, __PATHTOXML_UI_FORMS, new[] { "ReceiptShortageDetails" }, RequiredLicenceType.ProcessForceProduction, RequiredLicenceType.ProcessForce)]
	internal class ReceiptShortageDetailsForm : AbstractFormInitializer
	{
		private const string __FORM_TYPEEX = "DORBEFEN_ReceiptShortageDetails";
		private const string __PATHTOXML_UI_FORMS = "UI/Forms/Custom/ReceiptShortage/ItemDetails/ReceiptShortageDetails.xml";

		private string _receiptShortageQuery;
		private List<string> _columnNames;

		public ReceiptShortageDetailsForm(Application application) : base(application)
		{
			// The placeholders take the company date as yyyyMMdd, the pick receipt DocEntry and
			// the item code, which is the only value quoted as text.
			_receiptShortageQuery = "SELECT * FROM \"DORBEFEN_ReceiptShortageDetails\"({0}, {1}, '{2}')";
			// Each copied name is read from the recordset and written to the grid column of the
			// same name, so both must carry it exactly as listed, brackets included.
			_columnNames = new List<string>()
			{
				"DocEntry",
				"MORDocNum",
				"HeaderQty",				
				"HeaderItem",
				"HeaderRevision",
				"RequiredItem",
				"ItemName",
				"Revision",
				"Norma",
				"[Required]",
				"OnHand",				
				"WhsCode",
				"OnHandForAllWhs",
				"AcceptLowerQty",
			};
		}

		[Log]
		public override void InitializeForm(Form form)
		{
			try
			{
				form.Freeze(true);
				DateTime companyDateTime = ConnectionHolder.GetCompanyDate();
				string companyDateInGoodFormat = companyDateTime.ToString("yyyyMMdd");
				var pickReceipt = FormDataHolder.GetResource("DORBEFEN_PickReceipt", "pickReceipt") as IPickReceipt;
				var itemCode = FormDataHolder.GetResource(formTypeEx, "itemCode");
				// Doubling single quotes turns an item code such as A'B into A''B, so it stays
				// inside the quoted SQL literal.
				string safeItemCode = Convert.ToString((object)itemCode).Replace("'", "''");
                using (CTRecordset rs = QueryManager.CreateRecordset())
				{
					rs.DoQuery(string.Format(_receiptShortageQuery, companyDateInGoodFormat, pickReceipt.DocEntry, safeItemCode));
					var dt = (form.Items.Item("dataView").Specific as Grid).DataTable;
					int rsCount = rs.RecordCount;
					for (int i = 0; i < rsCount; i++)
					{
						dt.Rows.Add();
						SetDataRow(rs, dt);
						rs.MoveNext();
					}
					form.Freeze(false);
					form.Visible = true;
                }		
			}
			catch
			{
				// The freeze is released before rethrowing, so a failed load does not leave the
				// form frozen.
				form.Freeze(false);
				throw;
			}
		}

		private void SetDataRow(CTRecordset rs, DataTable dt)
		{
			foreach (string column in _columnNames)
			{
				// These three columns are listed but never copied to the grid.
				if (column.Equals("DocEntry") || column.Equals("HeaderRevision") || column.Equals("Revision"))
				{
					continue;
				}

				SetDataColumn(column, rs, dt);
			}
		}

		private void SetDataColumn(string column, CTRecordset rs, DataTable dt)
		{
			var value = rs.Fields.Item(column).Value;
			// Rows.Count - 1 targets the row that InitializeForm added just before calling
			// SetDataRow.
			dt.SetValue(column, dt.Rows.Count - 1, value);
		}
	}
}
