/*
 * Before the right-click menu opens on the cclRscMtx or cclPrdMtx matrix of a DORBEFEN_CapCalendar
 * form, it prepares the row menu. It builds MatrixContextMenuManager's matrix collection only on
 * the first such click, because a static flag is checked. It then lets InitializeContextMenu add
 * its entries to menu "1280". Right-clicks on other items leave the menu unchanged.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    [EnableEvent("DORBEFEN_CapCalendar")]
    class CapacityCalendarContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_CapCalendar")
            {
                var frm = eventInfo.CurrentForm;
                if (eventInfo.ItemUID == "cclRscMtx" || eventInfo.ItemUID == "cclPrdMtx")
                {
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MenuItem contextMenu = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref contextMenu);
                }
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        { }
    }
}
