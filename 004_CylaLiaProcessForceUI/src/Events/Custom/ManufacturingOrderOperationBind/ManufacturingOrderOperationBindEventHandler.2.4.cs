/*
 * Removes input or output items from the routing operation lines of the manufacturing order held
 * for a form, then rebuilds the matching selection grid. Each removal handler reads the operation
 * and routing operation codes from one grid row and gathers the input/output operation codes of
 * the rows to drop. It then deletes the matching lines from RoutingOperationInputOutput, reloads
 * the form's in/out items, and refills the OBSelOut or OBSelIN table through FillSelectedItems
 * with direction O or I. The order comes from FormDataHolder under the key "udo", and
 * SetUpdateForm marks the form as changed at the end. All four handlers freeze the form while they
 * work and unfreeze it in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using CylaLia.ProcessForce.Database.Extensions;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent

    {

        /// <summary>
        /// Removes every item listed in the output selection grid from the order. Grid rows are
        /// read by their own position straight from the data table, so all rows are taken to belong
        /// to the operation of row 0.
        /// </summary>
        private void ClarSelectedOutItems(Form form)
        {
            try
            {
                form.Freeze(true);
                Grid grid = form.Items.Item("OBSelOutGr").Specific as Grid;
                // An empty grid returns here, and the finally block still unfreezes the form.
                if (grid.Rows.Count == 0)
                { return; }
                IManufacturingOrder mo = FormDataHolder.GetResource(form.UniqueID, "udo") as IManufacturingOrder;
                var dt = grid.DataTable;
                int r = 0;
                // The first row's operation and routing operation codes become the filter for the
                // whole pass.
                string cItemCode = dt.GetValue("U_OprCode", r);
                int cRtgOprCode = dt.GetValue("U_RtgOprCode", r);
                // Only Contains is used on this list, so a code that appears twice has no extra
                // effect.
                List<int> ItemCodes = new List<int>();
                for (int i = 0; i < grid.Rows.Count; i++)
                {

                    int ioOprCode = dt.GetValue("U_IOOprCode", i);

                    ItemCodes.Add(ioOprCode);

                }
                List<int> rowsToRemove = new List<int>();
                // A line is removed only when all three values match: the operation code, the
                // routing operation code and one of the collected input/output codes. Lines of
                // other operations are kept even if they share an input/output code.
                for (int i = 0; i < mo.RoutingOperationInputOutput.Count; i++)
                {
                    mo.RoutingOperationInputOutput.SetCurrentLine(i);
                    if (mo.RoutingOperationInputOutput.U_OprCode == cItemCode && mo.RoutingOperationInputOutput.U_RtgOprCode == cRtgOprCode && ItemCodes.Contains(mo.RoutingOperationInputOutput.U_IOOprCode))
                    {
                        rowsToRemove.Add(i);
                    }
                }
                rowsToRemove.Reverse();
                foreach (var i in rowsToRemove)
                {
                    mo.RoutingOperationInputOutput.DelRowAtPos(i);
                }
                (mo as ManufacturingOrder).LoadInOutItems(form);
                // The output table is emptied so that FillSelectedItems rebuilds it from the order
                // after the deletions, rather than adding to stale rows.
                var output = form.DataSources.DataTables.Item("OBSelOut");
                output.Rows.Clear();
                // Filter values are strings, so the routing operation code is converted; direction
                // O selects output lines.
                var tmp = new Dictionary<string, string>();
                tmp.Add("U_OprCode", cItemCode);
                tmp.Add("U_RtgOprCode", cRtgOprCode.ToString());
                tmp.Add("U_Direction", "O");
                FillSelectedItems(tmp, mo, output);
                // Runs after the order has been changed, so the form reflects the edit.
                SetUpdateForm(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Input counterpart of ClarSelectedOutItems: it clears every row of OBSelInGrd and refills
        /// OBSelIN with direction I, using the same three-value match and reverse deletion.
        /// </summary>
        private void ClarSelectedInItems(Form form)
        {
            try
            {
                form.Freeze(true);
                Grid grid = form.Items.Item("OBSelInGrd").Specific as Grid;
                if (grid.Rows.Count == 0)
                { return; }
                IManufacturingOrder mo = FormDataHolder.GetResource(form.UniqueID, "udo") as IManufacturingOrder;
                var dt = grid.DataTable;
                int r = 0;
                string cItemCode = dt.GetValue("U_OprCode", r);
                int cRtgOprCode = dt.GetValue("U_RtgOprCode", r);
                List<int> ItemCodes = new List<int>();
                for (int i = 0; i < grid.Rows.Count; i++)
                {

                    int ioOprCode = dt.GetValue("U_IOOprCode", i);

                    ItemCodes.Add(ioOprCode);

                }
                List<int> rowsToRemove = new List<int>();
                for (int i = 0; i < mo.RoutingOperationInputOutput.Count; i++)
                {
                    mo.RoutingOperationInputOutput.SetCurrentLine(i);
                    // The match rule is the same as for outputs; only the grid and direction
                    // differ.
                    if (mo.RoutingOperationInputOutput.U_OprCode == cItemCode && mo.RoutingOperationInputOutput.U_RtgOprCode == cRtgOprCode && ItemCodes.Contains(mo.RoutingOperationInputOutput.U_IOOprCode))
                    {
                        rowsToRemove.Add(i);
                    }
                }
                rowsToRemove.Reverse();
                foreach (var i in rowsToRemove)
                {
                    mo.RoutingOperationInputOutput.DelRowAtPos(i);
                }
                (mo as ManufacturingOrder).LoadInOutItems(form);
                var output = form.DataSources.DataTables.Item("OBSelIN");
                output.Rows.Clear();
                var tmp = new Dictionary<string, string>();
                tmp.Add("U_OprCode", cItemCode);
                tmp.Add("U_RtgOprCode", cRtgOprCode.ToString());
                tmp.Add("U_Direction", "I");
                FillSelectedItems(tmp, mo, output);
                SetUpdateForm(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Removes only the highlighted rows of the output grid. The first selected row, in
        /// selection order, supplies the operation codes. Each selected grid row is mapped through
        /// GetDataTableRowIndex before the data table is read, because a row's position in the grid
        /// can differ from its index in the data table.
        /// </summary>
        private void DelItemToSelectedItemsOUT(Form form)
        {
            try
            {
                form.Freeze(true);
                Grid grid = form.Items.Item("OBSelOutGr").Specific as Grid;
                if (grid.Rows.Count == 0)
                { return; }
                // With nothing selected, a translated error is shown in the status bar and the
                // order is left unchanged.
                if (grid.Rows.SelectedRows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;

                }

                IManufacturingOrder mo = FormDataHolder.GetResource(form.UniqueID, "udo") as IManufacturingOrder;
                var dt = grid.DataTable;
                int r = grid.Rows.SelectedRows.Item(0, BoOrderType.ot_SelectionOrder);

                r = grid.GetDataTableRowIndex(r);
                string cItemCode = dt.GetValue("U_OprCode", r);
                int cRtgOprCode = dt.GetValue("U_RtgOprCode", r);
                List<int> ItemCodes = new List<int>();
                // Only the input/output codes of selected rows are collected, so unselected rows
                // of the same operation survive the deletion below.
                for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
                {
                    int selRow = grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder));

                    int ioOprCode = dt.GetValue("U_IOOprCode", selRow);

                    ItemCodes.Add(ioOprCode);

                }
                List<int> rowsToRemove = new List<int>();
                for (int i = 0; i < mo.RoutingOperationInputOutput.Count; i++)
                {
                    mo.RoutingOperationInputOutput.SetCurrentLine(i);
                    if (mo.RoutingOperationInputOutput.U_OprCode == cItemCode && mo.RoutingOperationInputOutput.U_RtgOprCode == cRtgOprCode && ItemCodes.Contains(mo.RoutingOperationInputOutput.U_IOOprCode))
                    {
                        rowsToRemove.Add(i);
                    }
                }
                // Reverse order again, so each DelRowAtPos call uses an index that the earlier
                // deletions have not shifted.
                rowsToRemove.Reverse();
                foreach (var i in rowsToRemove)
                {
                    mo.RoutingOperationInputOutput.DelRowAtPos(i);
                }
                (mo as ManufacturingOrder).LoadInOutItems(form);
                // The grid is rebuilt from the order, and the deleted rows drop out of it.
                var output = form.DataSources.DataTables.Item("OBSelOut");
                output.Rows.Clear();
                var tmp = new Dictionary<string, string>();
                tmp.Add("U_OprCode", cItemCode);
                tmp.Add("U_RtgOprCode", cRtgOprCode.ToString());
                tmp.Add("U_Direction", "O");
                FillSelectedItems(tmp, mo, output);
                SetUpdateForm(form);
            }
            finally
            {
                form.Freeze(false);
            }

        }
        /// <summary>
        /// Switches a form in OK mode to Update mode so that the form shows the order as changed. A
        /// form in any other mode, such as Add, keeps its mode.
        /// </summary>
        private void SetUpdateForm(Form frm)
        {
            if (frm.Mode == BoFormMode.fm_OK_MODE)
                frm.Mode = BoFormMode.fm_UPDATE_MODE;
        }

        /// <summary>
        /// Input counterpart of DelItemToSelectedItemsOUT: it removes only the selected rows of
        /// OBSelInGrd and refills OBSelIN with direction I.
        /// </summary>
        private void DelItemToSelectedItemsIN(Form form)
        {
            try
            {
                form.Freeze(true);
                Grid grid = form.Items.Item("OBSelInGrd").Specific as Grid;
                if (grid.Rows.Count == 0)
                { return; }
                if (grid.Rows.SelectedRows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;

                }

                IManufacturingOrder mo = FormDataHolder.GetResource(form.UniqueID, "udo") as IManufacturingOrder;
                var dt = grid.DataTable;
                // This is the same grid item looked up again; here it is used only to map selected
                // grid rows to data table rows.
                var dt_ori = (form.Items.Item("OBSelInGrd").Specific as Grid);


                string fatherUID = form.DataSources.UserDataSources.Item("FatherUID").Value.Trim();

                Form frm = ConnectionHolder.Application.Forms.Item(fatherUID);

                // The first selected row in selection order decides which operation is affected,
                // even if several are selected.
                int r = grid.Rows.SelectedRows.Item(0, BoOrderType.ot_SelectionOrder);

                r = dt_ori.GetDataTableRowIndex(r);

                string cItemCode = dt.GetValue("U_OprCode", r);
                int cRtgOprCode = dt.GetValue("U_RtgOprCode", r);
                List<int> ItemCodes = new List<int>();
                for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
                {
                    // Each selected grid position is converted to its data table row before the
                    // code is read.
                    int selRow = dt_ori.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder));

                    int ioOprCode = dt.GetValue("U_IOOprCode", selRow);

                    ItemCodes.Add(ioOprCode);

                }
                List<int> rowsToRemove = new List<int>();
                for (int i = 0; i < mo.RoutingOperationInputOutput.Count; i++)
                {
                    mo.RoutingOperationInputOutput.SetCurrentLine(i);
                    // The same three-value match as in the other handlers limits the deletion to
                    // the selected input items of that one operation.
                    if (mo.RoutingOperationInputOutput.U_OprCode == cItemCode && mo.RoutingOperationInputOutput.U_RtgOprCode == cRtgOprCode && ItemCodes.Contains(mo.RoutingOperationInputOutput.U_IOOprCode))
                    {
                        rowsToRemove.Add(i);
                    }
                }
                // Matches are deleted from the last index to the first, so earlier positions stay
                // valid.
                rowsToRemove.Reverse();
                foreach (var i in rowsToRemove)
                {
                    mo.RoutingOperationInputOutput.DelRowAtPos(i);
                }
                (mo as ManufacturingOrder).LoadInOutItems(form);
                // As in the other handlers, the table is cleared before FillSelectedItems is
                // called.
                var output = form.DataSources.DataTables.Item("OBSelIN");
                output.Rows.Clear();
                var tmp = new Dictionary<string, string>();
                tmp.Add("U_OprCode", cItemCode);
                tmp.Add("U_RtgOprCode", cRtgOprCode.ToString());
                tmp.Add("U_Direction", "I");
                FillSelectedItems(tmp, mo, output);
                // The form is marked changed only when no exception was raised above; the finally
                // block runs in either case.
                SetUpdateForm(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }




    }
}
