/*
 * Links the input items selected in a manufacturing order form to the routing operation selected
 * there, and switches the form's panel settings when a tab is clicked. The handler reads the order
 * document stored for the form, writes one input/output line per selected item, then reloads the
 * item grids and rebuilds the table of inputs already bound to that operation. All grid updates
 * happen while the form is frozen, and the form is unfrozen again in a finally block.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;

using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        /// <summary>
        /// Needs at least one operation row and one selected row in both the operation grid and the
        /// input grid. It binds every selected input item to the first selected operation.
        /// </summary>
        private void AddItemToSelectedItemsIN(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                SAPbouiCOM.Grid gridIN = form.Items.Item("OBInptGrd").Specific as SAPbouiCOM.Grid;

                SAPbouiCOM.Grid gridOP = form.Items.Item("OBOpGrd").Specific as SAPbouiCOM.Grid;

                //check if there are items
                if (gridOP.Rows.Count == 0)
                {
                    // Each failed check shows a translated error on the status bar and returns.
                    // The finally block still unfreezes the form.
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectRoutingFirst"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }

                if (gridOP.Rows.SelectedRows.Count == 0)
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectOperationFirst"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }
                if (gridIN.Rows.SelectedRows.Count == 0)
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }

                // The order document was stored earlier under the form's UniqueID with the key
                // "udo". Every change below is made on that in-memory object.
                IManufacturingOrder mo = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(form.UniqueID, "udo");


                SAPbouiCOM.DataTable dtO = gridOP.DataTable;
                // Only the first operation in selection order is used. GetDataTableRowIndex turns
                // the visible grid row into its data table row, so the lookup stays correct after
                // the grid is sorted.
                int rowOP = gridOP.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                rowOP = gridOP.GetDataTableRowIndex(rowOP);

                string opCode = dtO.GetValue("U_OprCode", rowOP);
                int opNum = dtO.GetValue("U_RtgOprCode", rowOP);

                // Moves to the last line and appends a new one if that line is filled. The writes
                // then start on an empty line.
                mo.RoutingOperationInputOutput.SetCurrentLine(mo.RoutingOperationInputOutput.Count - 1);
                if (mo.RoutingOperationInputOutput.IsRowFilled())
                    mo.RoutingOperationInputOutput.Add();

                SAPbouiCOM.DataTable dt = gridIN.DataTable;

                // Same item as gridIN. Its GetDataTableRowIndex maps the selected input rows to
                // data table rows.
                SAPbouiCOM.Grid grid = form.Items.Item("OBInptGrd").Specific as SAPbouiCOM.Grid;

                for (int i = 0; i < gridIN.Rows.SelectedRows.Count; i++)
                {
                    int rowIN = gridIN.Rows.SelectedRows.Item(i, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                    rowIN = grid.GetDataTableRowIndex(rowIN);

                    string itemCode = dt.GetValue("U_ItemCode", rowIN);
                    int baseLine = dt.GetValue("U_BaseLine", rowIN);
                    string itemType = dt.GetValue("ItemType", rowIN);

                    // Codes other than CP, SC, PH and IT keep the default Item type.
                    ManufacturingComponentType mct = ManufacturingComponentType.Item;
                    switch (itemType)
                    {
                        case "CP":
                            mct = ManufacturingComponentType.Coproduct;
                            break;
                        case "SC":
                            mct = ManufacturingComponentType.Scrap;
                            break;
                        case "PH":
                            mct = ManufacturingComponentType.Phantom;
                            break;
                        case "IT":
                            mct = ManufacturingComponentType.Item;
                            break;
                        default:
                            break;
                    }

                    mo.RoutingOperationInputOutput.U_OprCode = opCode;
                    mo.RoutingOperationInputOutput.U_RtgOprCode = opNum;
                    mo.RoutingOperationInputOutput.U_ItemCode = itemCode;
                    mo.RoutingOperationInputOutput.U_Direction = ItemDirection.Input;
                    mo.RoutingOperationInputOutput.U_BaseLine = baseLine;
                    mo.RoutingOperationInputOutput.U_ItemType = mct;
                    // Add is called after each line is filled, so the next selected item is
                    // written to a fresh line.
                    mo.RoutingOperationInputOutput.Add();
                }

                (mo as ManufacturingOrder).LoadInOutItems(form);


                //update selected IN items
                SAPbouiCOM.DataTable dtSel = form.DataSources.DataTables.Item("OBSelIN");
                // The table is cleared first so that FillSelectedItems does not add its rows to
                // stale entries.
                dtSel.Rows.Clear();
                Dictionary<string, string> cond = new Dictionary<string, string>();

                // These conditions match lines with the chosen operation code, its routing number
                // as text, and direction "I" for input.
                cond.Add("U_OprCode", opCode);
                cond.Add("U_RtgOprCode", opNum.ToString());
                cond.Add("U_Direction", "I");

                FillSelectedItems(cond, mo, dtSel);

                SetUpdateForm(form);
            }
            finally
            {
                // Runs on every exit path, including the early returns and exceptions, so the form
                // never stays frozen.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Turns form settings off for the first tab. For the second tab it turns them on and
        /// points them at the OBPprpGrp matrix.
        /// </summary>
        private void SwitchPanel(PItemEvent itemEvent)
        {
            SAPbouiCOM.Form baseForm = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "OBTab1")
            {
                baseForm.Freeze(true);
                baseForm.Settings.Enabled = false;
                baseForm.Freeze(false);
            }
            else if (itemEvent.ItemUID == "OBTab2")
            {
                baseForm.Freeze(true);
                baseForm.Settings.Enabled = true;
                baseForm.Settings.MatrixUID = "OBPprpGrp";
                baseForm.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only for events whose extended form type equals this handler's FormType.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == FormType);
        }
    }
}
