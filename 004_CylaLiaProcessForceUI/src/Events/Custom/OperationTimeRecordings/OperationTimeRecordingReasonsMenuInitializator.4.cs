/*
 * Builds the context menu for the EmplTmeRec grid when the user right-clicks it on the
 * DORBEFEN_ReasTimeRec form, before the click is handled further. The resulting menu clicks are
 * handled by OperationTimeRecordingReasonsMenuEvent.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SapBo = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsMenuInitializator : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ReasTimeRec")
            {
                SapBo.Form form = eventInfo.CurrentForm;
                // No menu is built in view mode, so a read-only form offers no row changes.
                if (eventInfo.ItemUID == "EmplTmeRec" && form.Mode != SapBo.BoFormMode.fm_VIEW_MODE)
                {
                    // The shared matrix menu collection is set up once, on the first right-click
                    // that qualifies.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    // Menu "1280" is passed by reference to InitializeContextMenu, together with
                    // the form type and the click info.
                    var baseMenu = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref baseMenu);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
