/*
 * Prepares a matrix context menu when the user right-clicks the "mtxConfig" item on a "DashConf"
 * form, before the click is shown. It builds the shared matrix collection on first use, then hands
 * the form type, event info and menu "1280" to MatrixContextMenuManager.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.DashboardConfiguration
{
    [EnableEvent("DashConf")]
    internal class DAshboardConfigurationContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx)
        {
            try
            {
                // Clicks on other forms, or on other items of this form, do nothing.
                if (formTypeEx == "DashConf" && eventInfo.ItemUID == "mtxConfig")
                {
                    // The flag means the shared collection is built only once, not on every
                    // right-click.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    MenuItem EditMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref EditMenuItem);
                }
            }
            catch (Exception)
            {
                // A bare throw passes the exception on with its stack trace unchanged.
                throw;
            }
        }

        /// <summary>
        /// The after-click handler does no work.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
