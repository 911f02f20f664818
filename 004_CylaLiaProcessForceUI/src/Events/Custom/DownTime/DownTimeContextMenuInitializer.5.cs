/*
 * Hooks right-clicks on the DORBEFEN_DownTime form so that, before the menu opens on the Reasons
 * item, the shared matrix context-menu manager is set up and builds that item's menu from
 * application menu "1280".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [EnableEvent("DORBEFEN_DownTime")]
    internal class DownTimeContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_DownTime" && eventInfo.ItemUID == "Reasons")
                {
                    // The shared matrix collection is initialized only when the manager reports it
                    // is not yet initialized, so it exists before the menu is built.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    var menuItem = ConnectionHolder.Application.Menus.Item("1280");
                    // The menu item is passed by ref, so the manager may replace the reference as
                    // well as configure it.
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menuItem);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
