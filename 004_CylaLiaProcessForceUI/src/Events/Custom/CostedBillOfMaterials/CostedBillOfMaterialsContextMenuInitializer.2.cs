/*
 * Builds a right-click menu for the costed bill of materials form with one static item, whose
 * condition checks that the clicked grid row is a semi-finished node. The constructor registers
 * the item with that check, and the before and after right-click handlers pass each click on to
 * the same menu manager.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials;
using PostSharp.Patterns.Diagnostics;
using System;

using SAP = SAPbouiCOM;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedBillOfMaterials

{
    /// <summary>
    /// Handles right-clicks only on the DORBEFEN_CostedBOM form.
    /// </summary>
    [EnableEvent("DORBEFEN_CostedBOM")]
    [ExtremelyVerbose]
    internal class CostedBillOfMaterialsContextMenuInitializer : ApplicationRightClickEvent
    {
        public CostedBillOfMaterialsContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem("costedBom", "DORBEFEN_CostedBOM"
              , ContextMenuType.String, ContextMenuItemType.Static, IsSemiFinalGood, null), 0);
        }

        private bool IsSemiFinalGood(SAP.Form form, ref CylaLia.ProcessForce.API.Core.IUDOBean udo, PContextMenuInfo eventInfo)
        {
            
            int row = eventInfo.Row;
            // A row of -1 means the click was not on a grid row, so the item's condition fails.
            if (row != -1)
            {
                // The row is stored in the form's shared data before the type check, so it is
                // recorded even for rows that are not semi-finished.
                FormDataHolder.SetResource("DORBEFEN_CostedBOM", "rowNumber", row);
                SAP.DataTable table = (eventInfo.CurrentForm.Items.Item("data").Specific as SAP.Grid).DataTable;
                // Compares the row's "type" column text with the enum name of SemiFinished.
                if ((string)table.GetValue("type", eventInfo.Row) == NodeType.SemiFinished.ToString())
                {
                    return true;
                }

                return false;

            }

            return false;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The menu is first prepared from the clicked form and event, then finalized on that
            // same form.
            _contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo, null);
            _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Hands the form back to the manager once the right-click has been handled.
            _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
        }
    }
}
