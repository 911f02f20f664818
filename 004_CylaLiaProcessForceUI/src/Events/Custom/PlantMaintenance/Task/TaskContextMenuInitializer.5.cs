/*
 * Builds and tears down the right-click context menu for forms of type "DORBEFEN_Task". Before the
 * menu opens, the shared manager is handed the form and event, matrix-specific entries are added
 * when the click is on one of two matrix items, and the menu is finalized. After the click, the
 * same manager gets the form again. Each handler releases the form COM object when it finishes.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskContextMenuInitializer : ApplicationRightClickEvent
    {
        public TaskContextMenuInitializer()
        {
            // One manager per handler instance, so the before and after callbacks work on the same
            // menu state.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Right-clicks on any other form type pass through without changes.
                if (formTypeEx == "DORBEFEN_Task")
                {
                    var oForm = eventInfo.CurrentForm;
                    try
                    {
                        _contextMenuManager.BeforeRightClickEx(oForm, eventInfo, null);

                        // Matrix entries are added between BeforeRightClickEx and
                        // FinalInitializeMenu through the same CreationManager, so they end up in
                        // the finalized menu.
                        if (eventInfo.ItemUID == "DORBEFEN_TSK1" || eventInfo.ItemUID == "DORBEFEN_TSK4")
                        {
                            // The matrix collection is static and is built only on the first
                            // matrix right-click, then reused.
                            if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                                MatrixContextMenuManager.InitializeMatrixCollection();
                            MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                        }


                        _contextMenuManager.FinalInitializeMenu(oForm);
                    }
                    finally
                    {
                        // Released in finally so the form handle is freed even if menu building
                        // throws.
                        Memory.ReleaseComObject(oForm);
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
                    var oForm = eventInfo.CurrentForm;
                    try
                    {
                        _contextMenuManager.AfterRightClickEx(oForm);

                    }
                    finally
                    {
                        // Same release as in the before handler, so each event frees its own form
                        // reference.
                        Memory.ReleaseComObject(oForm);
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
