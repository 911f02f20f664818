/*
 * Fills the receipt shortage grid for the pick receipt held in shared form data. It calls a
 * database function with the company date and the receipt's DocEntry. For each result row it
 * appends a row to the grid's data table, copies all seven listed columns into it and numbers its
 * row header. The form stays frozen while rows are added and is shown at the end.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReceiptShortage
{
    [LoadForm("UI/Forms/Custom/ReceiptShortage/ReceiptShortage.xml", new string[] { "ReceiptShortage" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.ScheduleDashboard)]
    partial class ReceiptShortageForm : AbstractFormInitializer
    {
        public ReceiptShortageForm(Application application) : base(application)
        {
            // {0} takes the date as yyyyMMdd and {1} takes the pick receipt's DocEntry.
            _receiptShortageQuery = "SELECT * FROM \"DORBEFEN_ReceiptShortage\"({0}, {1})";
            _columnNames = new List<string>()
            {
                "ItemCode", "ItemName", "Required", "WhsCode", "OnHandWhs", "Shortage", "OnHand"
            };
        }
        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            IPickReceipt pickReceipt = (IPickReceipt)FormDataHolder.GetResource("DORBEFEN_PickReceipt", "pickReceipt");
            var currentDate = ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
            using (CTRecordset rs = CylaLia.Core.DI.Database.QueryManager.CreateRecordset())
            {
                // The pick receipt comes from the shared "DORBEFEN_PickReceipt" resource, so this
                // form needs that form to have stored it first.
                rs.DoQuery(string.Format(_receiptShortageQuery, currentDate, pickReceipt.DocEntry));
                Grid _grid = (Grid)form.Items.Item("dataView").Specific;
                var rowHeaders = _grid.RowHeaders;
                // Row headers get a # title and are numbered from 1, so row index 0 shows 1 and
                // index 4 shows 5.
                rowHeaders.TitleObject.Caption = "#";
                DataTable dt = _grid.DataTable;

                var rc = rs.RecordCount;
                for (int i = 0; i < rc; i++)
                {
                    // The row is added first because SetDataColumn writes to Rows.Count - 1. Each
                    // listed column name is read from the recordset and written to the data table
                    // under the same name.
                    dt.Rows.Add(1);
                    SetDataRow(rs, dt);
                    rowHeaders.SetText(i, (i + 1).ToString());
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
