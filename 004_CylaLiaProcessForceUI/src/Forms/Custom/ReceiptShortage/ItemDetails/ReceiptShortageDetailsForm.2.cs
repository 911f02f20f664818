/*
 * Fills the receipt shortage details grid for one item of a pick receipt. It reads the pick
 * receipt from shared form data and the item code stored for this form type. It then runs a
 * database function with the company date, the receipt's DocEntry and the quoted item code. Each
 * result row is copied into the grid's data table, with SetDataRow and SetDataColumn writing the
 * listed columns into the newest row.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReceiptShortage.ItemDetails
{
    [LoadForm("UI/Forms/Custom/ReceiptShortage/ItemDetails/ReceiptShortageDetails.xml", new string[] { "ReceiptShortageDetails" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.ScheduleDashboard)]
    partial class ReceiptShortageDetailsForm : AbstractFormInitializer
    {
        public ReceiptShortageDetailsForm(Application application) : base(application)
        {
            // The placeholders are {0} for the date as yyyyMMdd, {1} for the DocEntry and {2} for
            // the item code inside single quotes.
            _receiptShortageQuery = "SELECT * FROM \"DORBEFEN_ReceiptShortageDetails\"({0}, {1}, '{2}')";
            _columnNames = new List<string>()
            {
                "DocEntry", "MORDocNum", "HeaderQty", "HeaderItem", "HeaderRevision", "RequiredItem", "ItemName", "Revision", "Norma", "Required", "OnHand", "WhsCode", "OnHandForAllWhs","AcceptLowerQty"
            };
        }

        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            var currentDate = ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
            IPickReceipt pickReceipt = (IPickReceipt)FormDataHolder.GetResource("DORBEFEN_PickReceipt", "pickReceipt");
            var itemCode = FormDataHolder.GetResource(formTypeEx, "itemCode");
            using (CTRecordset rs = CylaLia.Core.DI.Database.QueryManager.CreateRecordset())
            {
                // Single quotes in the item code are doubled so it stays inside the quoted
                // literal: A'B is sent as 'A''B'.
                rs.DoQuery(string.Format(_receiptShortageQuery, currentDate, pickReceipt.DocEntry, Convert.ToString((object)itemCode).Replace("'", "''")));
                DataTable dt = ((Grid)form.Items.Item("dataView").Specific).DataTable;

                var rc = rs.RecordCount;
                // A query with no rows adds nothing, and the form is still unfrozen and shown.
                for (int i = 0; i < rc; i++)
                {
                    // The row is added first because SetDataColumn writes to the last row,
                    // Rows.Count - 1.
                    dt.Rows.Add(1);
                    SetDataRow(rs, dt);
                    rs.MoveNext();
                }


                form.Freeze(false);
                form.Visible = true;
            }
         
        }

        private void SetDataRow(CTRecordset rs, DataTable dt)
        {
            foreach (string columnName in _columnNames)
            {
                // These three of the fourteen names are not copied, so only eleven columns are
                // filled from the recordset.
                if (columnName.Equals("DocEntry") || columnName.Equals("HeaderRevision") || columnName.Equals("Revision"))
                    continue;
                SetDataColumn(columnName, rs, dt);
            }
        }

        private void SetDataColumn(string column, CTRecordset rs, DataTable dt)
        {
        
            var value = rs.Fields.Item(column).Value;
            dt.SetValue(column, dt.Rows.Count - 1, value);
        }
    }
}
