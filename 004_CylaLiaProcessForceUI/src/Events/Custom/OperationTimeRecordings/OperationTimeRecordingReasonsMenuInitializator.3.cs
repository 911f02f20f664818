/*
 * Hands the application menu item "1280" to MatrixContextMenuManager.InitializeContextMenu when
 * the EmplTmeRec item on the DORBEFEN_ReasTimeRec form is right-clicked outside view mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.SBO;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    [ExtreemeLog]
    class OperationTimeRecordingReasonsMenuInitializator : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx)
        {
            // Any other form type passes through with no action.
            if (formTypeEx == "DORBEFEN_ReasTimeRec")
            {
                var form = eventInfo.CurrentForm;
                if (eventInfo.ItemUID == "EmplTmeRec" &&
                    form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    // The shared matrix collection is set up lazily, on the first qualifying right
                    // click, before any context menu is built from it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    var menuItem = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref menuItem);

                }

            }

        }

        /// <summary>
        /// Nothing is done after the right click.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx)
        {
        }
    }
}
