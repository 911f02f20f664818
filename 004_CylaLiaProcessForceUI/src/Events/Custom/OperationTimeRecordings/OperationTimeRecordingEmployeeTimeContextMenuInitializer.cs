/*
 * Before a right-click on the "EmplTmeRec" item of the "DORBEFEN_EmplTimeRec" form, sets up a
 * shared matrix collection if needed, then has the helper build the context menu from the form
 * type, event info and a menu item.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_EmplTimeRec")]
    internal class OperationTimeRecordingEmployeeTimeContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_EmplTimeRec")
            {
                var form = eventInfo.CurrentForm;
                // Nothing happens in view mode, so a read-only form gets no extra menu.
                if (eventInfo.ItemUID == "EmplTmeRec" && form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    // The shared collection is built only on the first qualifying right-click.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    // The menu item is fetched by its fixed ID on each call.
                    MenuItem addPositionMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref addPositionMenuItem);
                }
            }
        }

        /// <summary>
        /// Nothing is done after the right-click.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
