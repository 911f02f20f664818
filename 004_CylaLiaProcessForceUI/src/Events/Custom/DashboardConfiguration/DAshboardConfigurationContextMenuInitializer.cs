/*
 * Builds the context menu for right-clicks on the mtxConfig matrix of DashConf forms, preparing
 * the shared matrix collection once before use.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DashboardConfiguration
{
    [EnableEvent("DashConf")]
    internal class DAshboardConfigurationContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Right-clicks on other forms or on other items pass through untouched.
            if (formTypeEx == "DashConf" && eventInfo.ItemUID == "mtxConfig")
            {
                // The flag stops the collection from being rebuilt on every right-click.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                // The application's menu "1280" is passed by reference to the manager, together
                // with the form type and click details.
                MenuItem menu = ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menu);
            }
        }

        /// <summary>
        /// Nothing runs after the menu appears.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
