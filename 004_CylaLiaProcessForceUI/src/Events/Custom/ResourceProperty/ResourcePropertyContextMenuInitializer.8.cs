/*
 * Builds the right-click menu for the DORBEFEN_ResourceProp form through one shared context menu
 * manager. Before the click, it prepares that manager and adds the matrix row entries only when
 * the click is on the iprWrdMtx item, then finalizes the menu. After the click, it lets the
 * manager finish for that form. Both handlers ignore every other form type.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ResourceProp")]
    partial class ResourcePropertyContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {

        public ResourcePropertyContextMenuInitializer()
        {
            // One manager is created per instance, and both handlers reuse it, so state from the
            // before step carries into the after step.
            _contextMenuManager = new ContextMenuManager(false);
        }
        [extreeme]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = (Form)null;

            if (formTypeEx == "DORBEFEN_ResourceProp")
            {
                form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                if (eventInfo.ItemUID == "iprWrdMtx")
                {
                    // The matrix collection is set up on the first matrix right-click and reused
                    // afterwards.
                    if (MatrixContextMenuManager.IsMatrixCollectionInitialized == false)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                }
                // Finalizing runs on every right-click on this form, whether or not matrix entries
                // were added.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        [extreeme]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = (Form)null;

            if (formTypeEx == "DORBEFEN_ResourceProp")
            {
                form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
