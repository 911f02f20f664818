/*
 * Builds the right-click context menu for the DORBEFEN_ResourceProp form using one
 * ContextMenuManager that the handler keeps. Before the menu opens, the manager is prepared first.
 * Matrix row entries are added only when the click is on the iprWrdMtx matrix, and then the menu
 * is finalized. After the menu opens, the same manager finishes its work. The Before and After
 * steps must use the same manager instance.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ResourceProp")]
    internal class ResourcePropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        public ResourcePropertyContextMenuInitializer()
        {
            // The manager is created once and shared by the before-click and after-click handlers.
            _contextMenuManager = new ContextMenuManager(false);
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Right-clicks on any other form type are ignored.
                if (formTypeEx == "DORBEFEN_ResourceProp")
                {
                    var form = eventInfo.CurrentForm;

                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    if (eventInfo.ItemUID == "iprWrdMtx")
                    {
                        // The shared matrix collection is set up only once, on the first
                        // right-click on the matrix.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            MatrixContextMenuManager.InitializeMatrixCollection();

                        // Matrix entries are added through the manager's CreationManager. This
                        // must happen between BeforeRightClickEx and FinalInitializeMenu.
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }

                    // This runs on every right-click on this form, whether or not any matrix
                    // entries were added.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ResourceProp")
                {
                    var form = eventInfo.CurrentForm;

                    // This lets the manager finish the menu it prepared in the before-click step.
                    _contextMenuManager.AfterRightClickEx(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
