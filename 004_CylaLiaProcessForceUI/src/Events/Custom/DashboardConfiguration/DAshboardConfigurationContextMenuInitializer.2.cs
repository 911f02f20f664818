/*
 * Adds custom context-menu entries when the user right-clicks the configuration matrix on the
 * DashConf form. Before the menu opens, it prepares the shared matrix collection once, looks up
 * application menu "1280" and hands it to MatrixContextMenuManager along with the click info.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.DashboardConfiguration
{
    [EnableEvent("DashConf")]
    class DAshboardConfigurationContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);
            try
            {
                // Every other form or item only runs the base handler.
                if (formTypeEx == "DashConf" && eventInfo.ItemUID == "mtxConfig")
                {
                    // The collection is built on the first matching right-click and reused after
                    // that.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    var menu = ConnectionHolder.Application.Menus.Item("1280");

                    // The menu is passed by ref, so the manager may replace the reference.
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menu);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The after-click handler adds nothing beyond the base behaviour.
            base.OnRightClickAfter(ref eventInfo, BubbleEvent, formTypeEx);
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
