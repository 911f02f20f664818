/*
 * Handles a selector form of type "DORBEFEN_SOSF" that copies chosen sales order lines into an
 * open manufacturing order form. Before the selector loads, the target form UID is taken from
 * Helpers.SalesOrdersDataTransferer and cleared there, so it must be set before the selector
 * opens. Pressing the select button loads the manufacturing order document from that form, writes
 * each selected, not yet assigned matrix row into its sales order lines, and loads the document
 * back into the form. Select and cancel both remove the transfer entry and close the selector.
 */
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.Core.Connection;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Events.Custom.SalesOrdersSelector
{
    [EnableEvent("DORBEFEN_SOSF")]
    internal class SalesOrdersSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Static copy of the same UID, so other classes can read it; each selector load overwrites
        /// it.
        /// </summary>
        public static string ManufacturingOrderFormUid = string.Empty;
        /// <summary>
        /// UID of the manufacturing order form that select and cancel act on; it stays empty until
        /// OnFormLoadBefore runs for this form type.
        /// </summary>
        private string morFormUid;
        public SalesOrdersSelectorEventHandler() : base()
        {
            morFormUid = string.Empty;
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.TypeEx == "DORBEFEN_SOSF")
            {
                ManufacturingOrderFormUid = Helpers.SalesOrdersDataTransferer.ManufacturingOrderFormUid;
                morFormUid = Helpers.SalesOrdersDataTransferer.ManufacturingOrderFormUid;
                // The shared value is cleared once read, so a later selector opened without a
                // fresh value gets an empty UID.
                Helpers.SalesOrdersDataTransferer.ManufacturingOrderFormUid = string.Empty;
            }
        }

        private bool IsSalesOrderAlreadyAdded(API.Documents.ManufacturingOrder.IManufacturingOrder morUdo, int soDocEntry, string soDocNo, int soLineNo)
        {
            for (int i = 0; i < morUdo.SalesOrders.Count; i++)
            {
                morUdo.SalesOrders.SetCurrentLine(i);
                if (
                    morUdo.SalesOrders.U_DocEntry == soDocEntry
                    && morUdo.SalesOrders.U_DocNo == soDocNo
                    && morUdo.SalesOrders.U_LineNo == soLineNo
                )
                    return true;

            }
            morUdo.SalesOrders.SetCurrentLine(0);
            return false;
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (form.TypeEx == "DORBEFEN_SOSF")
            {
                if (itemEvent.ItemUID == "selectBtn")
                {
                    try
                    {
                        SAPbouiCOM.Matrix matrix;
                        matrix = (SAPbouiCOM.Matrix)form.Items.Item("data").Specific;
                        API.Documents.ManufacturingOrder.IManufacturingOrder morUdo;
                        morUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                        ((API.Core.UIUDOBean)morUdo).LoadFromForm(ConnectionHolder.Application.Forms.Item(morFormUid));
                        int moreCount;

                        moreCount = 0;
                        // The loop index is 0-based but matrix rows are 1-based, hence every
                        // catchallLine + 1.
                        for (int catchallLine = 0; catchallLine < matrix.RowCount; catchallLine++)
                        {
                            if (matrix.IsRowSelected(catchallLine + 1))
                            {
                                string itemName = ((SAPbouiCOM.EditText)matrix.Columns.Item("itmCodCol").Cells.Item(catchallLine + 1).Specific).Value;

                                // int.Parse throws on an empty or non-numeric cell. The catch
                                // rethrows it, so the transfer entry is not removed and the
                                // selector stays open.
                                int soDocEntry = int.Parse(((SAPbouiCOM.EditText)matrix.Columns.Item("docEntCol").Cells.Item(catchallLine + 1).Specific).Value);
                                string soDocNo = ((SAPbouiCOM.EditText)matrix.Columns.Item("docNoCol").Cells.Item(catchallLine + 1).Specific).Value;
                                int soLineNo = int.Parse(((SAPbouiCOM.EditText)matrix.Columns.Item("lineNoCol").Cells.Item(catchallLine + 1).Specific).Value);

                                // A duplicate row is skipped with an error on the status bar, and
                                // the remaining selected rows are still processed.
                                if (IsSalesOrderAlreadyAdded(morUdo, soDocEntry, soDocNo, soLineNo))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SalesOrderSelector_EntryIsAlreadyAssignedError"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                    continue;
                                }

                                // -1 means no specific target row, so the last line is written,
                                // e.g. Count 3 gives index 2. Otherwise the stored 1-based row,
                                // e.g. 2, gives index 1. It is then reset to -1, so only the first
                                // selected row goes there and later rows use the last line.
                                if (ProcessForce.UI.Events.Custom.ManufacturingOrder.ManufacturingOrderEventHandler.SalesOrderCFLRowNo == -1)
                                    morUdo.SalesOrders.SetCurrentLine(morUdo.SalesOrders.Count - 1);
                                else
                                {
                                    morUdo.SalesOrders.SetCurrentLine(ProcessForce.UI.Events.Custom.ManufacturingOrder.ManufacturingOrderEventHandler.SalesOrderCFLRowNo - 1);
                                    ProcessForce.UI.Events.Custom.ManufacturingOrder.ManufacturingOrderEventHandler.SalesOrderCFLRowNo = -1;
                                }
                                morUdo.SalesOrders.U_DocEntry = int.Parse(((SAPbouiCOM.EditText)matrix.Columns.Item("docEntCol").Cells.Item(catchallLine + 1).Specific).Value);
                                morUdo.SalesOrders.U_DocNo = ((SAPbouiCOM.EditText)matrix.Columns.Item("docNoCol").Cells.Item(catchallLine + 1).Specific).Value;
                                morUdo.SalesOrders.U_LineNo = int.Parse(((SAPbouiCOM.EditText)matrix.Columns.Item("lineNoCol").Cells.Item(catchallLine + 1).Specific).Value);
                                morUdo.SalesOrders.U_ItemCode = ((SAPbouiCOM.EditText)matrix.Columns.Item("itmCodCol").Cells.Item(catchallLine + 1).Specific).Value;
                                morUdo.SalesOrders.U_ItemName = ((SAPbouiCOM.EditText)matrix.Columns.Item("itmDscCol").Cells.Item(catchallLine + 1).Specific).Value;
                                // Invariant culture makes "1.5" parse as 1.5 whatever the user's
                                // locale.
                                morUdo.SalesOrders.U_Quantity = double.Parse(((SAPbouiCOM.EditText)matrix.Columns.Item("itmQtyCol").Cells.Item(catchallLine + 1).Specific).Value, CultureInfo.InvariantCulture);
                                morUdo.SalesOrders.U_WhsCode = ((SAPbouiCOM.EditText)matrix.Columns.Item("whsCodCol").Cells.Item(catchallLine + 1).Specific).Value;
                                ((API.Documents.ManufacturingOrder.ManufacturingOrderSalesOrders)morUdo.SalesOrders).LineNum2 = ((SAPbouiCOM.EditText)matrix.Columns.Item("salesLn").Cells.Item(catchallLine + 1).Specific).Value;
                                morUdo.SalesOrders.Add();
                                moreCount += 1;
                            }
                        }
                        // Freezing suspends redrawing of the manufacturing order form while the
                        // whole document is written back.
                        ConnectionHolder.Application.Forms.Item(morFormUid).Freeze(true);
                        ((API.Core.UIUDOBean)morUdo).LoadToForm(ConnectionHolder.Application.Forms.Item(morFormUid));
                        ConnectionHolder.Application.Forms.Item(morFormUid).Freeze(false);
                    }
                    catch (Exception e)
                    {
                        throw (e);
                    }
                    // Reached only when the update above did not throw.
                    Helpers.SalesOrdersDataTransferer.Remove(morFormUid);
                    form.Close();
                }
                else if (itemEvent.ItemUID == "cancelBtn")
                {
                    // Cancel leaves the manufacturing order form unchanged.
                    Helpers.SalesOrdersDataTransferer.Remove(morFormUid);
                    form.Close();
                }
            }
        }
        /// <summary>
        /// Routes to this handler only the events raised by the selector form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_SOSF");
        }
    }
}
