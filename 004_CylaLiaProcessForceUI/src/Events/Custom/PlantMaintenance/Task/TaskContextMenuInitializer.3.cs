/*
 * Builds the right-click menu for forms of type "DORBEFEN_Task". Before the menu opens, the shared
 * context menu manager prepares it, adds matrix entries when the click is on item "DORBEFEN_TSK1"
 * or "DORBEFEN_TSK4", then finalizes it. After the click, the same manager completes the action.
 * The form COM object is released in each handler, even on failure.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskContextMenuInitializer : ApplicationRightClickEvent
    {
        public TaskContextMenuInitializer() : base()
        {
            // The before and after handlers share this one manager instance, so what the before
            // step sets up is still there for the after step.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Right-clicks on any other form type are ignored.
                if (formTypeEx == "DORBEFEN_Task")
                {
                    var form = eventInfo.CurrentForm;
                    try
                    {
                        _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                        if (eventInfo.ItemUID == "DORBEFEN_TSK1" || eventInfo.ItemUID == "DORBEFEN_TSK4")
                        {
                            // The matrix collection is built lazily, on the first matrix
                            // right-click, and then reused by later calls.
                            if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            {
                                Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                            }
                            Helpers.MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                        }
                        // This runs after the matrix entries are added, so they are part of the
                        // finished menu.
                        _contextMenuManager.FinalInitializeMenu(form);
                    }
                    finally
                    {
                        // This is in a finally block so the form reference is freed even if
                        // building the menu throws.
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_Task")
                {
                    var form = eventInfo.CurrentForm;
                    try
                    {
                        _contextMenuManager.AfterRightClickEx(form);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
