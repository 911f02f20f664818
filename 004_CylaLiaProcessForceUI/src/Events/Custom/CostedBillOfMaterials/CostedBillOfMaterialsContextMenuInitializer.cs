/*
 * Drives the right-click menu of the costed bill of materials grid, offering one static item that
 * is enabled only when the clicked row's type column holds the semi-finished node type. The enable
 * check also stores the clicked row number in FormDataHolder, so later handling can tell which row
 * was chosen.
 */
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedBillOfMaterials
{
    [EnableEvent("DORBEFEN_CostedBOM")]
    internal partial class CostedBillOfMaterialsContextMenuInitializer : ApplicationRightClickEvent
    {
        public CostedBillOfMaterialsContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // Whether the item is enabled is decided on each right-click by IsSemiFinalGood.
            _contextMenuManager.Add(new ContextMenuItem("costedBom", "DORBEFEN_CostedBOM", ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(this.IsSemiFinalGood), null), 0);
        }
        private bool IsSemiFinalGood(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            var rNo = eventInfo.Row;
            // A row of -1 disables the item and leaves any previously stored row number unchanged.
            if (rNo == -1) return false;
            // The row is stored before the type check, so rows that are not semi-finished are
            // recorded too.
            FormDataHolder.SetResource("DORBEFEN_CostedBOM", "rowNumber", rNo);
            var dt = (eventInfo.CurrentForm.Items.Item("data").Specific as Grid).DataTable;
            if ((string)dt.GetValue("type", eventInfo.Row) == NodeType.SemiFinished.ToString())
                return true;
            return false;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo, null);
            _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
        }
    }
}
