/*
 * Reacts to combo box selections on the bill of materials technology form. After a changed
 * selection, it sends the event to a tab-specific handler chosen by the item's UID, then reapplies
 * the time-calculation editability of the OBSelInGrd grid. Before a changed selection on the
 * routing information combo, it stores tech instructions into a user data source. A change in the
 * issue type column of the operation resource grid locks or unlocks the U_InTimeCalc column of the
 * input and output grids for the stored routing operation.
 */
using System;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System.Data;
using MenuEvent = CylaLia.Core.UI.Events.MenuEvent;
using ItemEvent = CylaLia.Core.UI.Events.ItemEvent;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Both the dispatch and the grid refresh run only when the selection actually changed.
            if (itemEvent.ItemChanged)
            {
                Form frm = itemEvent.CurrentForm;

                switch (itemEvent.ItemUID)
                {
                    case "rtgOPCbx":
                        Routings_PropertiesForOperationTab_RoutingComboBoxChanged(frm);
                        break;
                    case "operOPCbx":
                        RoutingsPropertiesForOperationTabOperationComboBoxChanged(frm);
                        break;
                    case "rtgRPCbx":
                        RoutingsResourcePropertiesTabRoutingComboBoxChanged(frm);
                        break;
                    case "operRPCbx":
                        RoutingsResourcePropertiesTabOperationComboBoxChanged(frm);
                        break;
                    case "resRPCbx":
                        RoutingsResourcePropertiesTabResourceComboBoxChanged(frm);
                        break;
                    case "rtgInCbx":
                        RoutingsInformationsTabRoutingComboBoxChanged(frm);
                        break;
                    case "rtgOBCbx":
                        OperationBindRoutingComboBoxChanged(frm);
                        break;
                    case "rtgOBPCbx":
                        OperationBindPropertiesComboBoxChanged(frm);
                        break;
                    case "oprOBCbx":
                        OperationBindOperationComboBoxChanged(frm);
                        break;
                    case "OBPoprCbx":
                        OperationBindPropertiesTabOperationComboBoxChanged(frm);
                        break;
                    case "OBDirCbx":
                        OperationBindPropertiesTabDirectionComboBoxChanged(frm);
                        break;
                    case "OBItmCbx":
                        OperationBindPropertiesTabItemComboBoxChanged(frm);
                        break;
                    // For the operation resource grid, only an edit in the U_InTimeCalc-related
                    // U_IssueType column triggers work, and other columns fall through.
                    case "OprRscGrd":
                        if (itemEvent.ColUID == "U_IssueType")
                        {
                            ClearSelectedRoutingOperationBind(frm);
                        }
                        break;
                }

                // This runs after every changed combo, including UIDs no case matches, so
                // OBSelInGrd editability is always reapplied.
                var items = frm.Items;
                var item = items.Item("OBSelInGrd");
                var grid = item.Specific as Grid;
                try
                {
                    SetTimeCalcEditable(grid);
                }

                finally
                {
                    // Releases the COM wrappers of the grid, item and item collection even if
                    // SetTimeCalcEditable throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid, item, items);
                }
            }
        }


        /// <summary>
        /// The Before event fires before the combo takes its new value, so
        /// SetTechInstructionsIntoUDS works with the form as it stood for the previous routing.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                var frm = itemEvent.CurrentForm;
                string itemUID = itemEvent.ItemUID;
                switch (itemUID)
                {
                    case "rtgInCbx":
                        SetTechInstructionsIntoUDS(itemEvent.CurrentForm);
                        break;
                }
            }
        }

        /// <summary>
        /// Sets whether U_InTimeCalc can be edited in both bound grids. It is locked when any
        /// operation resource row has issue type B, and only when that grid shows the routing
        /// operation stored in RtgOprDS.
        /// </summary>
        private void ClearSelectedRoutingOperationBind(Form frm)
        {
            var dbs = frm.DataSources;
            var uds = dbs.UserDataSources.Item("RtgOprDS").Value.Trim();
            // A blank data source means no routing operation is selected, so the grids are left as
            // they are.
            if (string.IsNullOrEmpty(uds))
            {
                return;
            }
            // The stored value holds a routing code and a routing operation code joined by a
            // semicolon.
            var keys = uds.Split(';');
            var rtgCode = keys[0];
            var rtgOprCode = keys[1].Trim();

            var dbd = dbs.DataTables.Item("OprRscGrdDT");
            var currentRtg = dbd.GetValue("U_RtgCode", 0);
            var currentRtgOpr = dbd.GetValue("U_RtgOprCode", 0);
            // Row 0 identifies the grid's routing operation. For example, a stored value of
            // "R1;10" only matches when row 0 has U_RtgCode R1 and U_RtgOprCode 10.
            if (rtgCode==currentRtg.ToString() && currentRtgOpr.ToString() == rtgOprCode)
            {
                int count = dbd.Rows.Count;
                bool status = true;

                // The scan stops at the first row with issue type B, and an empty table leaves
                // status true.
                for (int idx = 0; idx < count; idx++)
                {
                    if (dbd.GetValue("U_IssueType", idx).ToString() == "B")
                    {
                        status = false;
                        break;
                    }
                }

                Grid dataGrid = frm.Items.Item("OBSelInGrd").Specific as Grid;
                Grid outputGrid = frm.Items.Item("OBSelOutGr").Specific as Grid;
                // The input and output grids always get the same editability.
                dataGrid.Columns.Item("U_InTimeCalc").Editable = status;
                outputGrid.Columns.Item("U_InTimeCalc").Editable = status;
            }
            
        }
    }
}
