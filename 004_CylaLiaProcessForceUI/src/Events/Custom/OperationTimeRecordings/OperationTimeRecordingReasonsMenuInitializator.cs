/*
 * Adds context-menu entries before a right-click on the "EmplTmeRec" item of forms of type
 * DORBEFEN_ReasTimeRec. It lazily builds the shared matrix collection in MatrixContextMenuManager,
 * then has that manager add entries under application menu "1280".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsMenuInitializator : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ReasTimeRec")
                {
                    Form mainEmpTimeRecordForm = eventInfo.CurrentForm;
                    // Forms in view mode get no entries, so a read-only form shows only the
                    // standard menu.
                    if (eventInfo.ItemUID == "EmplTmeRec" && mainEmpTimeRecordForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        // The collection is static state kept by the manager, so it is built on
                        // the first qualifying click and reused afterwards.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        var parentMenu = ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(mainEmpTimeRecordForm.TypeEx, eventInfo, ref parentMenu);
                    }
                }
            }
            catch
            {
                // Any failure is rethrown unchanged to the caller.
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after the click.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
