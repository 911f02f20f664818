/*
 * Asks the user which scrap or co-product lines of a manufacturing order to take as inputs for a
 * routing operation. Lines already bound to the operation are found by building keys from the
 * operation's resources. Each line kind gets its own InputSelection dialog: scraps first, then
 * co-products. The first dialog the user confirms decides the result, which is an item list given
 * default warehouses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.BusinessLogic;
using CylaLia.ProcessForce.UI.Tools;
using OM = CylaLia.ProcessForce.API.OperationManager;
using ROT = CylaLia.ProcessForce.API.Items.RoutingOperation;
using CylaLia.Core.UI.Attributes;
using PForceInt = CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Items.RoutingOperation;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.CustomControls;
using CylaLia.Core.UI.FormExtensions;
using CylaLia.ProcessForce.UI.UDO.EditForms;
using System.Collections;
using CylaLia.ProcessForce.UI.Forms.APS;
using CylaLia.ProcessForce.UI.MRP.RecalculateCostPriceForm;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.DocumentUDF;
using CylaLia.ProcessForce.BusinessLogic.ReceiptFromProductionLogic.ManufacturingOrders.Inputs;
using CylaLia.ProcessForce.API.UI.Tools.DataTables;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    /// <summary>
    /// Binds this handler to the item events of the DORBEFEN_MOROpBind form type.
    /// </summary>
    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns the confirmed scrap lines or co-product lines, or null when neither dialog is
        /// confirmed. A scrap confirmation returns straight away, so the co-product dialog only
        /// opens if the scrap dialog was not confirmed.
        /// </summary>
        private IItemList GetInputItems(IManufacturingOrderOperations mook, IManufacturingOrder mor, DataTable stockDataTable, string rtgCode, string rtgOprCode, string iOOPRcode, string direction)
        {
            // Keys look like "mcrtInput5": the enum name followed by a resource's U_OrderColumnId.
            // The query is deferred, so each Contains call below enumerates U_Resources again at
            // that moment.
            var itemsAlreadySelectedForThisOperation = mook.U_Resources.Select(x => string.Format("{0}{1}", ManufacturingComponentType.mcrtInput.ToString(), x.U_OrderColumnId.ToString()));

            // The scrap dialog opens only if at least one scrap line has an item code and its
            // U_LineNum key is not yet among the operation's resources.
            if (mor.Scraps.Where(x => !string.IsNullOrEmpty(x.U_ItemCode)).Where(x => !(itemsAlreadySelectedForThisOperation.Contains(string.Format("{0}{1}", ManufacturingComponentType.mcrtInput.ToString(), x.U_LineNum.ToString())))).Any())
            {
                IEnumerable<DataTableRow> scr = null;
                // With no stock table, the selectable rows stay null and InputSelection receives
                // null for them.
                if (stockDataTable != null)
                {
                    // Candidate rows use kind 1 for scrap, keep the line's own planning warehouse,
                    // and are sorted by U_LineNum.
                    scr = mor.Scraps
                    .Where(x => !string.IsNullOrEmpty(x.U_ItemCode))
                    .Where(x => !(itemsAlreadySelectedForThisOperation.Contains(string.Format("{0}{1}", ManufacturingComponentType.mcrtInput.ToString(), x.U_LineNum.ToString()))))
                    .OrderBy(p => p.U_LineNum)
                    .Select(p => stockDataTable.NewRow(p.BaseLine,  1, 0, mor.DocEntry, p.DocEntry, p.U_ItemCode, p.U_Description, p.U_PlannedQty, p.U_ReceiptedQty, p.U_AvailableQty, p.U_PlanningWhsCode, p.U_Batch, p.U_SerialNo));
                }
                // The third argument holds the scrap lines already bound to the operation, built
                // as plain DataTableRow objects rather than through the stock table. The dialog's
                // form type is FormType with "1" appended.
                using (var frm = new InputSelection(FormType + "1", scr, mor

                    .Scraps
                    .Where(x => !string.IsNullOrEmpty(x.U_ItemCode))
                    .Where(x => (itemsAlreadySelectedForThisOperation.Contains(string.Format("{0}{1}", ManufacturingComponentType.mcrtInput.ToString(), x.U_LineNum.ToString())))).OrderBy(p => p.U_LineNum)
                    .Select(p => new DataTableRow(p.BaseLine, 1, 0, mor.DocEntry, p.DocEntry, p.U_ItemCode, p.U_Description, p.U_PlannedQty, p.U_ReceiptedQty, p.U_AvailableQty, p.U_PlanningWhsCode, p.U_Batch, p.U_SerialNo)), stockDataTable, false))
                {

                    frm.LoadForm();
                    // Centres the form and keeps it at least 1 from the edge. For example, a
                    // client width of 1000 and a form width of 400 give 300, while a form 1200
                    // wide would give -100, so 1 is used.
                    frm.Form.Left = Math.Max(1, (CrossUI.ClientWidth - frm.Form.Width) / 2);
                    frm.Form.Top = Math.Max(1, (CrossUI.ClientHeight - frm.Form.Height) / 2);
                    frm.Form.Title = rtgCode + ", Id: " + rtgOprCode + " - " + Translation.GetTextFormat("%s.Input", "Input");
                    frm.Form.Visible = true;
                    // The result is read right after the form is made visible. Only fm_OK_MODE
                    // leads to a return here.
                    if (frm.Result == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        itemsAlreadySelectedForThisOperation = mook.U_Resources.Select(x => string.Format("{0}{1}", ManufacturingComponentType.mcrtInput.ToString(), x.U_OrderColumnId.ToString()));
                        // Lines are matched to the dialog by BaseLine, and any line whose
                        // U_LineNum key is already bound is left out again. The remaining lines
                        // are ordered by U_LineNum before warehouses are set.
                        return mor
                            .Scraps
                            .Where(x => !string.IsNullOrEmpty(x.U_ItemCode) && frm.SelectedLines.Contains( x.BaseLine))
                            .Where(x => !(itemsAlreadySelectedForThisOperation.Contains(string.Format("{0}{1}", ManufacturingComponentType.mcrtInput.ToString(), x.U_LineNum.ToString()))))
                            .OrderBy(x => x.U_LineNum)
                            .AsItemList()
                            .SetInputDefaultWarehouse(PForceInt.Enumerators.WarehouseCodeFilter.ManufacturingOrder);
                    }

                }
            }

            // This block is reached when no scrap line was free or the scrap dialog was not
            // confirmed. The same unbound-key test is applied to co-products.
            if (mor.Coproducts.Where(x => !string.IsNullOrEmpty(x.U_ItemCode)).Where(x => !(itemsAlreadySelectedForThisOperation.Contains(string.Format("{0}{1}", ManufacturingComponentType.mcrtInput.ToString(), x.U_LineNum.ToString())))).Any())
            {
                IEnumerable<DataTableRow> copr = null;
                if (stockDataTable != null)
                {
                     // Co-product rows use kind 2 and an empty description. Their quantities are
                     // cast to double, and the order's U_TargetWhsCode stands in for a per-line
                     // warehouse.
                     copr = mor.Coproducts
                    .Where(x => !string.IsNullOrEmpty(x.U_ItemCode))
                    .Where(x => !(itemsAlreadySelectedForThisOperation.Contains(string.Format("{0}{1}", ManufacturingComponentType.mcrtInput.ToString(), x.U_LineNum.ToString()))))
                    .OrderBy(p => p.U_LineNum)
                    .Select(p => stockDataTable.NewRow(p.BaseLine,  2, 0, mor.DocEntry, p.DocEntry, p.U_ItemCode, "", (double)p.U_PlannedQty, (double)p.U_ReceiptedQty, (double)p.U_AvailableQty,  mor.U_TargetWhsCode, p.U_Batch, p.U_SerialNo));
                }
                // The form type ends in "2", and the last argument is true, where the scrap dialog
                // passes false.
                using (var frm = new InputSelection(FormType + "2", copr, mor
                    .Coproducts

                    .Where(x => !string.IsNullOrEmpty(x.U_ItemCode))
                    .Where(x => (itemsAlreadySelectedForThisOperation.Contains(string.Format("{0}{1}", ManufacturingComponentType.mcrtInput.ToString(), x.U_LineNum.ToString())))).OrderBy(p => p.U_LineNum)
                    .Select(p => new DataTableRow(p.BaseLine, 2, 0, mor.DocEntry, p.DocEntry, p.U_ItemCode, "", (double)p.U_PlannedQty, (double)p.U_ReceiptedQty, (double)p.U_AvailableQty, mor.U_TargetWhsCode, p.U_Batch, p.U_SerialNo)), stockDataTable, true))
                {
                    frm.LoadForm();
                    frm.Form.Left = Math.Max(1, (CrossUI.ClientWidth - frm.Form.Width) / 2);
                    frm.Form.Top = Math.Max(1, (CrossUI.ClientHeight - frm.Form.Height) / 2);
                    frm.Form.Title = rtgCode + ", Id: " + rtgOprCode + " - " + Translation.GetTextFormat("%s.Input", "Input");
                    frm.Form.Visible = true;
                    // Only fm_OK_MODE yields co-products; any other result falls through to null.
                    if (frm.Result == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        itemsAlreadySelectedForThisOperation = mook.U_Resources.Select(x => string.Format("{0}{1}", ManufacturingComponentType.mcrtInput.ToString(), x.U_OrderColumnId.ToString()));
                        // Unlike the scrap result, these lines are not sorted by U_LineNum, so
                        // they keep the order of mor.Coproducts.
                        return mor
                            .Coproducts
                            .Where(x => !string.IsNullOrEmpty(x.U_ItemCode) && frm.SelectedLines.Contains(x.BaseLine))
                            .Where(x => !(itemsAlreadySelectedForThisOperation.Contains(string.Format("{0}{1}", ManufacturingComponentType.mcrtInput.ToString(), x.U_LineNum.ToString()))))
                            .AsItemList()
                            .SetInputDefaultWarehouse(PForceInt.Enumerators.WarehouseCodeFilter.ManufacturingOrder);
                    }
                }
            }
            // Null means no scrap or co-product lines were confirmed for the operation.
            return null;
        }
    }
}
