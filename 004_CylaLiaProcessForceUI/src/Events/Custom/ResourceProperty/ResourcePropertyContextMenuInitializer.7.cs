/*
 * Builds the right-click context menu for the resource property form. The constructor creates a
 * single ContextMenuManager that both right-click callbacks use. Before a right-click on this form
 * type, it runs the manager's before step and adds matrix row entries when the click is on
 * iprWrdMtx. It then finalizes the menu. After the click, it runs the manager's after step on the
 * same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        public ResourcePropertyContextMenuInitializer()
        {
            // One manager per handler instance, so the before and after callbacks work on the same
            // menu state.
            _contextMenuManager = new ContextMenuManager(false);
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo,  bool BubbleEvent,  string formTypeEx)
        {
            base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);

            try
            {
                // Right-clicks on any other form type are passed to the base class only, with
                // nothing added.
                if (formTypeEx == "DORBEFEN_ResourceProp")
                {
                    SAPbouiCOM.Form _form = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(_form, eventInfo, null);

                    if (eventInfo.ItemUID == "iprWrdMtx")
                    {
                        // The shared matrix collection is built on the first matrix right-click,
                        // and the flag keeps it from being built again.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        // Matrix entries are created through the manager's CreationManager, so
                        // FinalInitializeMenu completes them with the rest of the menu.
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                    // This runs on every right-click on this form, after any matrix entries have
                    // been added.
                    _contextMenuManager.FinalInitializeMenu(_form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnRightClickAfter( ref PContextMenuInfo eventInfo,  bool BubbleEvent,  string formTypeEx)
        {
            base.OnRightClickAfter(ref eventInfo, BubbleEvent, formTypeEx);

            try
            {
                if (formTypeEx == "DORBEFEN_ResourceProp")
                {
                    SAPbouiCOM.Form _form = eventInfo.CurrentForm;
                    _contextMenuManager.AfterRightClickEx(_form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
