/*
 * Before the context menu opens on the "Reasons" item of the DORBEFEN_DownTime form, prepares the
 * matrix menu collection and passes menu "1280" to MatrixContextMenuManager to build the menu.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [EnableEvent("DORBEFEN_DownTime")]
    class DownTimeContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_DownTime")
            {
                if (eventInfo.ItemUID == "Reasons")
                {
                    // The collection is set up on the first matching right-click and reused after
                    // that.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    var mnuItem = ConnectionHolder.Application.Menus.Item("1280");
                    // mnuItem is passed by ref, so the manager may replace the reference.
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref mnuItem);
                }
            }
        }

        /// <summary>
        /// Empty, so nothing runs after the right-click.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

    }
}
