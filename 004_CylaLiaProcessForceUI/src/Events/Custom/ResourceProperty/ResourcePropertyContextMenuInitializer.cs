/*
 * Builds the right-click menu for the DORBEFEN_ResourceProp form. Each instance keeps one
 * ContextMenuManager for every right click. Before the click, the manager prepares the menu,
 * matrix row entries are added when the click is on the iprWrdMtx matrix, and the menu is
 * finished. After the click, the manager runs its after step. Calls for other form types are
 * ignored.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal class ResourcePropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        public ResourcePropertyContextMenuInitializer()
        {
            // The same manager serves both the before and after right-click handlers of this
            // instance.
            this._contextMenuManager = new ContextMenuManager(false);
        }

        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ResourceProp")
                {
                    var form = eventInfo.CurrentForm;
                    this._contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    if (eventInfo.ItemUID == "iprWrdMtx")
                    {
                        // The matrix collection is static state on MatrixContextMenuManager and is
                        // built only on the first matrix right click.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        // Matrix entries are registered through the manager's CreationManager, so
                        // they must be added before FinalInitializeMenu below.
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo,
                                                                         this._contextMenuManager.CreationManager);
                    }

                    // Runs for every right click on this form, matrix or not, after
                    // BeforeRightClickEx.
                    this._contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ResourceProp")
                {
                    var form = eventInfo.CurrentForm;
                    this._contextMenuManager.AfterRightClickEx(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
