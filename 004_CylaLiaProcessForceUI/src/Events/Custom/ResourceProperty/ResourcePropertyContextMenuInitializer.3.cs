/*
 * Builds the right-click menu for the resource-property form. A single ContextMenuManager, created
 * in the constructor, is shared by both handlers. Before the click it is prepared for the form,
 * matrix row entries are added only for clicks on "iprWrdMtx", and the menu is finalized. After
 * the click, the same manager completes its work through AfterRightClickEx.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal class ResourcePropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        public ResourcePropertyContextMenuInitializer() : base()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Right-clicks on any other form type are ignored.
            if (formTypeEx == "DORBEFEN_ResourceProp")
            {
                Form form = eventInfo.CurrentForm;

                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                if (eventInfo.ItemUID == "iprWrdMtx")
                {
                    // The matrix collection is initialized only while its flag reports that it is
                    // not yet initialized.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    // The entries go through the manager's CreationManager, so they are part of
                    // the menu built by FinalInitializeMenu.
                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                }

                // Runs on every right-click on this form, whether or not the matrix was clicked.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ResourceProp")
            {
                Form form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
