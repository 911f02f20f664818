/*
 * Builds the right-click menu for the "DORBEFEN_ResourceProp" form through one ContextMenuManager
 * kept per handler. Before a right click, it runs BeforeRightClickEx, adds matrix entries only
 * when the click is on "iprWrdMtx", and then calls FinalInitializeMenu. After the click,
 * AfterRightClickEx runs on the same form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        public ResourcePropertyContextMenuInitializer()
        {
            // One instance is shared by the before and after handlers.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Right clicks on other form types do nothing here.
                if (formTypeEx == "DORBEFEN_ResourceProp")
                {
                    Form form = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    if (eventInfo.ItemUID == "iprWrdMtx")
                    {
                        // The shared matrix collection is set up only while the flag reports it
                        // uninitialized.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        { MatrixContextMenuManager.InitializeMatrixCollection(); }

                        // Matrix entries go through the manager's CreationManager, so they must be
                        // added before FinalInitializeMenu.
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                    // This runs for every right click on this form, not only clicks on the matrix.
                    _contextMenuManager.FinalInitializeMenu(form);
                }

            }
            catch (Exception e)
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
                    Form form = eventInfo.CurrentForm;
                    _contextMenuManager.AfterRightClickEx(form);
                }

            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
