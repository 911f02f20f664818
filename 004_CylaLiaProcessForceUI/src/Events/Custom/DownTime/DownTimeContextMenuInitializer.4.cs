/*
 * Prepares the matrix context menu through MatrixContextMenuManager when the Reasons item on the
 * DORBEFEN_DownTime form is right-clicked.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [EnableEvent("DORBEFEN_DownTime")]
    internal class DownTimeContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_DownTime" && eventInfo.ItemUID == "Reasons")
            {
                // The shared matrix collection is set up only on the first qualifying right-click,
                // before any menu is built.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();
                // Menu 1280 is fetched and passed by reference to InitializeContextMenu.
                MenuItem emptyItem = ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref emptyItem);
            }
        }

        /// <summary>
        /// Nothing is done after the menu opens.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
            
    }
}
