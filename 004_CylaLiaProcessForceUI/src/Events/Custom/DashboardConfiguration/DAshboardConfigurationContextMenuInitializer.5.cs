/*
 * Prepares the row context menu for the "mtxConfig" matrix on the "DashConf" form before the
 * right-click menu opens. It passes the application menu with UID "1280" to the shared
 * MatrixContextMenuManager, which adds its entries to it.
 * DashboardConfigurationContextMenuEventHandler handles the clicks on those entries.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.DashboardConfiguration
{
    [EnableEvent("DashConf")]
    internal class DAshboardConfigurationContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DashConf" && eventInfo.ItemUID == "mtxConfig")
            {
                // The manager's matrix collection is set up lazily, on the first right-click that
                // qualifies, and is reused on later right-clicks.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                MenuItem menu;
                menu = ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menu);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
