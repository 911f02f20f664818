/*
 * Adds a matrix context menu when the user right-clicks the EmplTmeRec item on the
 * DORBEFEN_ReasTimeRec form outside view mode. MatrixContextMenuManager's collection is
 * initialized first if needed, then the menu is built under application menu item "1280". The
 * after-handler does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent(formTypeEx: "DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsMenuInitializator : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Checks the form type again here, so any other form passes through with no menu
                // change.
                if (formTypeEx == "DORBEFEN_ReasTimeRec")
                {
                    Form myForm = eventInfo.CurrentForm;
                    // In view mode the form gets no extra entries.
                    if (eventInfo.ItemUID == "EmplTmeRec" && myForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        // Initialization runs lazily, only while the flag reports it has not been
                        // done.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        MenuItem mainParent = Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(myForm.TypeEx, eventInfo, ref mainParent);
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows the exception unchanged to the caller.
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
                throw;
            }
        }
    }
}
