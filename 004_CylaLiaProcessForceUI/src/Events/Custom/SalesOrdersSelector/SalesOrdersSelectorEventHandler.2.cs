/*
 * Runs the "DORBEFEN_SOSF" sales-order selector, which copies the matrix rows a user picks into
 * the sales-order lines of a manufacturing order form and then closes. Before the selector loads,
 * the UID of that manufacturing order form is taken from SalesOrdersDataTransferer, kept in this
 * handler and cleared in the transferer. On the select button, the order is read from that form,
 * each picked row not already present is written into a sales-order line, and the order is written
 * back under a freeze. Both buttons remove the transferer entry for that UID and close the
 * selector.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPForms = SAPbouiCOM.Framework.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core;
using CylaLia.Core.Messages;
using CylaLia.Core.Inventory;
using CylaLia.Core.Xml;
using CylaLia.Core.Identifiers;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.ProcessForce.UI.Framework;
using CylaLia.ProcessForce.UI.Framework.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ResourceAllocationPlanning;
using CylaLia.ProcessForce.API.Documents.ReportSubmission;
using CylaLia.ProcessForce.ProductionOrders;
using CylaLia.ProcessForce.ProductionOrdersPlanning;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.DataStructures;
using CylaLia.ProcessForce.Forms.General;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.UI.MO;

namespace CylaLia.ProcessForce.UI.Events.Custom.SalesOrdersSelector
{
    [EnableEvent("DORBEFEN_SOSF")]
    internal partial class SalesOrdersSelectorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts the instance UID as empty rather than null until OnFormLoadBefore fills it.
        /// </summary>
        public SalesOrdersSelectorEventHandler()
        {
            morFormUid = string.Empty;
        }
        public override void OnFormLoadBefore(string FormUID,ref PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.TypeEx == "DORBEFEN_SOSF")
            {
                // Both the static and the instance field take the UID; the transferer is then
                // cleared so a later selector cannot pick up a stale value.
                ManufacturingOrderFormUid = SalesOrdersDataTransferer.ManufacturingOrderFormUid;
                morFormUid = SalesOrdersDataTransferer.ManufacturingOrderFormUid; // this form closes immediately after selection, therefore we need this part 
                SalesOrdersDataTransferer.ManufacturingOrderFormUid = string.Empty;
            }
        }
        static SalesOrdersSelectorEventHandler()
        {
            ManufacturingOrderFormUid = string.Empty;
        }

        private bool IsSalesOrderAlreadyAdded(IManufacturingOrder morUdo, int soDocEntry, string soDocNo, int soLineNo)
        {
            for (int i = 0; i < morUdo.SalesOrders.Count; i++)
            {
                morUdo.SalesOrders.SetCurrentLine(i);
                if (morUdo.SalesOrders.U_DocEntry == soDocEntry && morUdo.SalesOrders.U_DocNo == soDocNo && morUdo.SalesOrders.U_LineNo == soLineNo)
                {
                    return true;
                }
            }
            morUdo.SalesOrders.SetCurrentLine(0);
            return false;
        }

        /// <summary>
        /// Row writes go through the current-line cursor of the SalesOrders collection, so each
        /// row's fields must all be set before Add is called.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var Form = itemEvent.CurrentForm;
            if (Form.TypeEx == "DORBEFEN_SOSF")
            {
                if (itemEvent.ItemUID == "selectBtn")
                {
                    try
                    {
                        Matrix selectMatrix = Form.Items.Item("data").Specific as Matrix;
                        // The bean is filled from the form named by morFormUid, so
                        // OnFormLoadBefore must already have run for this selector.
                        IManufacturingOrder manufacturingOrder = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.manufacturingOrder)
                            as IManufacturingOrder;
                        (manufacturingOrder as UIUDOBean).LoadFromForm(ConnectionHolder.Application.Forms.Item(morFormUid));
                        int positive = 0;
                        // Matrix rows are 1-based, hence i + 1 in every cell lookup.
                        for (int i = 0; i < selectMatrix.RowCount; i++)
                        {
                            if (selectMatrix.IsRowSelected(i + 1))
                            {
                                string itemCode = (selectMatrix.Columns.Item("itmCodCol").Cells.Item(i + 1).Specific as EditText).Value;

                                // An empty or non-numeric cell makes int.Parse throw; the
                                // exception leaves the handler before Remove and Close, so the
                                // selector stays open.
                                int soDocEntry = int.Parse((selectMatrix.Columns.Item("docEntCol").Cells.Item(i + 1).Specific as EditText).Value);
                                string soDocNo = (selectMatrix.Columns.Item("docNoCol").Cells.Item(i + 1).Specific as EditText).Value;
                                int soLineNo= int.Parse((selectMatrix.Columns.Item("lineNoCol").Cells.Item(i + 1).Specific as EditText).Value);
                                // A duplicate only shows a status-bar error and skips that row;
                                // other selected rows are still processed.
                                if (IsSalesOrderAlreadyAdded(manufacturingOrder, soDocEntry, soDocNo,soLineNo))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_SalesOrderSelector_EntryIsAlreadyAssignedError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    continue;
                                }
                                // A value of -1 means the row goes into the last line. Otherwise
                                // ManufacturingOrderEventHandler stored a 1-based row number,
                                // which is converted to an index and then reset to -1. Only the
                                // first written row goes there: with a stored 3, the first row
                                // lands at index 2 and the next at Count - 1.
                                if (ManufacturingOrderEventHandler.SalesOrderCFLRowNo == -1)
                                {
                                    manufacturingOrder.SalesOrders.SetCurrentLine(manufacturingOrder.SalesOrders.Count - 1);
                                }
                                else
                                {
                                    manufacturingOrder.SalesOrders.SetCurrentLine(ManufacturingOrderEventHandler.SalesOrderCFLRowNo - 1);
                                    ManufacturingOrderEventHandler.SalesOrderCFLRowNo = -1;
                                }
                                // The cells are read again here rather than reusing the values
                                // parsed for the duplicate check; both reads must parse the same
                                // way.
                                manufacturingOrder.SalesOrders.U_DocEntry = 
                                    int.Parse((selectMatrix.Columns.Item("docEntCol").Cells.Item(i + 1).Specific as EditText).Value);
                                manufacturingOrder.SalesOrders.U_DocNo= (selectMatrix.Columns.Item("docNoCol").Cells.Item(i + 1).Specific as EditText).Value;
                                manufacturingOrder.SalesOrders.U_LineNo = int.Parse((selectMatrix.Columns.Item("lineNoCol").Cells.Item(i + 1).Specific as EditText).Value);
                                manufacturingOrder.SalesOrders.U_ItemCode = (selectMatrix.Columns.Item("itmCodCol").Cells.Item(i + 1).Specific as EditText).Value;
                                manufacturingOrder.SalesOrders.U_ItemName = (selectMatrix.Columns.Item("itmDscCol").Cells.Item(i + 1).Specific as EditText).Value;
                                // The invariant culture needs a dot as decimal separator, so
                                // "12.5" gives 12.5 while "12,5" reads the comma as a group
                                // separator and gives 125.
                                manufacturingOrder.SalesOrders.U_Quantity = double.Parse((selectMatrix.Columns.Item("itmQtyCol").Cells.Item(i + 1).Specific as EditText).Value, CultureInfo.InvariantCulture);
                                manufacturingOrder.SalesOrders.U_WhsCode = (selectMatrix.Columns.Item("whsCodCol").Cells.Item(i + 1).Specific as EditText).Value;
                                // LineNum2 exists only on the concrete
                                // ManufacturingOrderSalesOrders type, so the cast throws if
                                // SalesOrders is any other implementation.
                                ManufacturingOrderSalesOrders bean = (ManufacturingOrderSalesOrders)manufacturingOrder.SalesOrders;                                
                                bean.LineNum2 = (selectMatrix.Columns.Item("salesLn").Cells.Item(i + 1).Specific as EditText).Value;                                
                                
                                // Add is called only after every field of the current line is set.
                                manufacturingOrder.SalesOrders.Add();
                                positive++;
                            }
                        }
                        // Freezing stops the manufacturing order form from redrawing while the
                        // whole order is loaded back into it.
                        ConnectionHolder.Application.Forms.Item(morFormUid).Freeze(true);
                        (manufacturingOrder as UIUDOBean).LoadToForm(ConnectionHolder.Application.Forms.Item(morFormUid));
                        ConnectionHolder.Application.Forms.Item(morFormUid).Freeze(false);
                    }
                    catch (Exception Ex)
                    {
                        throw Ex;
                    }
                    // Reached only when the try block completes, so a failed selection keeps the
                    // transferer entry and the open selector.
                    SalesOrdersDataTransferer.Remove(morFormUid);
                    ((IForm)Form).Close();
                    return;
                }
                // Cancel writes nothing to the manufacturing order; it only drops the transferer
                // entry and closes.
                if (itemEvent.ItemUID == "cancelBtn")
                {
                    SalesOrdersDataTransferer.Remove(morFormUid);
                    ((IForm)Form).Close();
                    return;
                }
            }
        }
        /// <summary>
        /// Claims an event only when its form type is the selector, so other forms' events are not
        /// routed here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            if (itemEvent.FormTypeEx.Equals("DORBEFEN_SOSF"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Searches the main item first, then coproducts, scraps and phantoms, and stops at the
        /// first match. Each collection that is searched keeps its cursor on the last line visited.
        /// </summary>
        private bool IsItemCodeValid(IManufacturingOrder udo, string itemCode)
        {
            bool mainItem = false;
            bool coproduct = false;
            bool scrap = false;
            bool phantom = false;
            if (udo.U_ItemCode == itemCode)
            {
                mainItem = true;
            }
            else
            {
                for (int i = 0; i < udo.Coproducts.Count; i++)
                {
                    udo.Coproducts.SetCurrentLine(i);
                    if (udo.Coproducts.U_ItemCode == itemCode)
                    {
                        coproduct = true;                        
                        break;
                    }
                }
                if (!coproduct)
                {
                    for (int i = 0; i < udo.Scraps.Count; i++)
                    {
                        udo.Scraps.SetCurrentLine(i);
                        if (udo.Scraps.U_ItemCode == itemCode)
                        {
                            scrap = true;
                            break;
                        }
                    }
                    if (!scrap)
                    {
                        for (int i = 0; i < udo.Phantoms.Count; i++)
                        {
                            udo.Phantoms.SetCurrentLine(i);
                            if (udo.Phantoms.U_ItemCode == itemCode)
                            {
                                phantom = true;
                                break;
                            }
                        }
                    }
                }
                
            }
            // Returns true when the code matched any of the four sources, false when it matched
            // none.
            if (!(mainItem | coproduct | scrap | phantom))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Static and so shared by every handler instance; it is overwritten on each selector load.
        /// </summary>
        public static string ManufacturingOrderFormUid = string.Empty;

        /// <summary>
        /// Per-instance copy of the manufacturing order form UID, used by both button handlers
        /// after the transferer has been cleared.
        /// </summary>
        private string morFormUid;
    }
}
