/*
 * Before the context menu opens on the "EmplTmeRec" grid of the reasons form, adds the matrix
 * context menu entries under menu 1280. The shared menu collection is initialized once. The menu
 * event handler of this form then acts on those entries. View mode is skipped, so no entries are
 * added there.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsMenuInitializator : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ReasTimeRecAdj")
            {
                Form srcForm = eventInfo.CurrentForm;
                if (eventInfo.ItemUID == "EmplTmeRec" &&
                    srcForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(srcForm.TypeEx, eventInfo,
                        ref menuItem);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
