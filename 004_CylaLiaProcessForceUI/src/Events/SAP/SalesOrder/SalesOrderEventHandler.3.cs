/*
 * Reacts to focus arriving on items of the sales-order form. Focus on column "1" or "3" of matrix
 * "38" checks whether that row's line is recorded in "@DORBEFEN_MOR6" for the document number in
 * edit "8". If it is, the "U_UCSOL" config flag decides between blocking the edit and warning.
 * Focus on item "12" or "40" instead copies a column's values from the matrix rows into
 * FormDataHolder, keyed by the form's UniqueID.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    [EnableEvent("139")]
    partial class SalesOrderEventHandler : ApplicationItemEvent
    {
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "38")
                if (itemEvent.ColUID == "1" || itemEvent.ColUID == "3")
                {
                    string salesOrder = ((EditText)itemEvent.CurrentForm.Items.Item("8").Specific).Value;
                    using (QueryManager qm = new QueryManager())
                    {
                        qm.SimpleTableName = "@DORBEFEN_MOR6";
                        qm.SetSimpleWhereFields(new string[] { "U_DocNo", "U_LineNo" });
                        qm.SetSimpleResultFields(new string[] { "U_LineNo" });
                        // The second parameter is the matrix row minus one, so focus on matrix row
                        // 1 queries U_LineNo 0. Each returned record raises its own message, so
                        // when no record matches nothing happens.
                        using (CTRecordset ctr = qm.ExecuteSimpleParameters("", new object[] { salesOrder, itemEvent.Row - 1 }))
                            for (int i = 0; i < ctr.RecordCount; i++)
                            {
                                // When the flag is "Y", focus is moved to column 3 of the same
                                // row, that cell is clicked and TAB is sent, and an error is
                                // shown. Any other value only shows a warning.
                                if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_UCSOL") == "Y")
                                {
                                    Matrix mtrx = (Matrix)(itemEvent.CurrentForm.Items.Item("38").Specific);
                                    mtrx.SetCellFocus(itemEvent.Row, 3);
                                    mtrx.Columns.Item(3).Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Regular);
                                    CylaLia.Core.Connection.ConnectionHolder.Application.SendKeys("{TAB}");
                                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SalesOrderBlockChangeItem"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                }
                                else
                                {
                                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SalesOrderWarnChangeItem"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                                }
                            }
                    }
                }

            // Fetched on every focus event, not only for "12" and "40", and released at the end of
            // the method.
            Item mtrxItem = itemEvent.CurrentForm.Items.Item("38");
            Matrix matrix = mtrxItem.Specific as Matrix;

            if (itemEvent.ItemUID == "12")
            {
                List<String> deliveryDateList = new List<string>();
                // Stops at RowCount - 1, so the last matrix row is skipped: with RowCount 4, rows
                // 1 to 3 are read, giving a three-entry list.
                for (int n = matrix.RowCount - 1, i = 1; i <= n; i++)
                {
                    var deliveryDateValue = ((EditText)matrix.GetCellSpecific("25", i)).Value;
                    deliveryDateList.Add(deliveryDateValue);
                }
                // Stored under the form's UniqueID and the delivery-date resource key, so the list
                // holds the column values as they were when focus arrived.
                FormDataHolder.SetResource((itemEvent.CurrentForm.UniqueID), (int)FormResources.SalesOrder.ListOfDeliveryDates, deliveryDateList);
            }

            else
                if (itemEvent.ItemUID == "40")
            {
                List<String> shippingAddressList = new List<string>();
                for (int n = matrix.RowCount - 1, i = 1; i <= n; i++)
                {
                    var shippingAddressValue = ((EditText)matrix.GetCellSpecific("276", i)).Value;
                    shippingAddressList.Add(shippingAddressValue);
                }
                FormDataHolder.SetResource((itemEvent.CurrentForm.UniqueID), (int)FormResources.SalesOrder.ListOfShippingAddresses, shippingAddressList);
            }

            // Releases the item and matrix COM wrappers fetched before the "12"/"40" branches.
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mtrxItem, matrix);
        }
    }
}
