/*
 * Adds a custom context menu to the Reasons item of the DORBEFEN_DownTime form before that item's
 * right-click menu opens, using the shared matrix context-menu helper; the after-click handler
 * does nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [EnableEvent("DORBEFEN_DownTime")]
    [Log]
    class DownTimeContextMenuInitializer:ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            

            try
            {
                // Right-clicks on other forms, or on other items of this form, pass through with
                // no change.
                if (formTypeEx == "DORBEFEN_DownTime" && eventInfo.ItemUID == "Reasons")
                {
                    // The collection is set up only while the manager reports it uninitialized.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    // Menu ID 1280 is passed by reference, so the manager may replace it.
                    var parentMenuItem = ConnectionHolder.Application.Menus.Item("1280");

                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref parentMenuItem);
                }
            }
            catch (Exception) { throw; }

        }

        /// <summary>
        /// No work is done after the right-click.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            

            try
            {

            }
            catch (Exception) { throw; }

        }

    }
}
