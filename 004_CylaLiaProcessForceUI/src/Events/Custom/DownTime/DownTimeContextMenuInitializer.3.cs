/*
 * Before a right-click on the Reasons item of the DORBEFEN_DownTime form, sets up that item's
 * context menu through the shared matrix context-menu helper; the after-click handler does
 * nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [EnableEvent("DORBEFEN_DownTime")]
    class DownTimeContextMenuInitializer: ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_DownTime" && eventInfo.ItemUID == "Reasons")
                {
                    // The matrix collection is built on the first matching right-click and reused
                    // on later ones.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    // Menu 1280 is looked up on every matching right-click and passed by
                    // reference, so InitializeContextMenu can replace the local menu reference.
                    MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menuItem);
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
    }
}
