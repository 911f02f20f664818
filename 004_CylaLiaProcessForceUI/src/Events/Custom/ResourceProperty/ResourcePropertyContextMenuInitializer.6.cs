/*
 * Builds the right-click menu for the resource property form, and on the matrix iprWrdMtx adds the
 * entries that the matching menu handler later classifies as Add or Delete. One ContextMenuManager
 * per instance runs its before step, then the matrix entries, then its final step, in that order.
 * Its after step runs on the after-click event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Addon;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SapBusinessOneUi = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    [Log(AttributeExclude = true)]
    [ExtremeLog(AttributeTargetTypes = "CylaLia.ProcessForce.*")]
    class ResourcePropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        public ResourcePropertyContextMenuInitializer()
        {
            // The same manager instance serves both the before and the after right-click calls.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ResourceProp")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                if (eventInfo.ItemUID == "iprWrdMtx")
                {
                    // Initialization runs only while the collection reports that it is not yet
                    // initialized.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized) MatrixContextMenuManager.InitializeMatrixCollection();
                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                }
                // This runs on every right-click on this form, whether or not matrix entries were
                // added.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ResourceProp")
            {
                var form = eventInfo.CurrentForm;
                // Other form types are ignored here, as in the before step.
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
