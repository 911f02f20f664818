/*
 * Adds a context menu when the user right-clicks the "EmplTmeRec" item on the
 * "DORBEFEN_ReasTimeRecAdj" form while the form is not in view mode. Before the click is handled,
 * it sets up MatrixContextMenuManager's shared matrix collection on first use, then builds the
 * menu under application menu "1280".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Packages;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [LogLevel(LogLevel.Trace)]
    [ExtremeRuntimeDebugLog]
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    internal class OperationTimeRecordingAdjustmentReasonsMenuInitializator : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ReasTimeRecAdj")
            {
                var oForm = eventInfo.CurrentForm;

                if (eventInfo.ItemUID == "EmplTmeRec" && oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    // The flag check means the shared collection is built once and reused by later
                    // right-clicks.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    var parentMenu = ConnectionHolder.Application.Menus.Item("1280");
                    // The parent menu is passed by reference together with the form type and the
                    // click info.
                    MatrixContextMenuManager.InitializeContextMenu(oForm.TypeEx, eventInfo, ref parentMenu);
                }
            }
        }

        /// <summary>
        /// No work is done after the right-click.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
