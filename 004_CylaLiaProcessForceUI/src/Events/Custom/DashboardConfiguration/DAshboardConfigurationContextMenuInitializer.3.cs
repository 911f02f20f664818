/*
 * Handles right-clicks on the "mtxConfig" matrix of the "DashConf" form. It makes sure the shared
 * matrix context-menu collection exists, then hands the application menu "1280" to
 * MatrixContextMenuManager to set up the context menu. The after-click handler does nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.DashboardConfiguration
{
    [Log]
    [EnableEvent("DashConf")]
    class DAshboardConfigurationContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DashConf" && eventInfo.ItemUID == "mtxConfig")
                {
                    // The collection is shared state, so it is built on the first qualifying click
                    // and reused while the flag stays set.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    var contextMenuOption = ConnectionHolder.Application.Menus.Item("1280");

                    // Passed by ref, so the manager may replace the menu reference.
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref contextMenuOption);
                }
            }
            catch (Exception)
            {
                // A bare rethrow passes the exception on with its original stack trace.
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch (Exception)
            {
                // Nothing in the empty body can throw, so this rethrow is never reached.
                throw;
            }
        }
    }
}
