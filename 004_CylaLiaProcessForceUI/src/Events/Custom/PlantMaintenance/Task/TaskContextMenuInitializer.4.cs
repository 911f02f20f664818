/*
 * Builds the right-click menu for forms of type "DORBEFEN_Task". Before the menu opens, one shared
 * context menu manager prepares it, adds matrix entries when the click lands on either of two
 * items, and then finalizes it. After the click, the same manager handles the follow-up. Each
 * handler releases the COM form it fetched.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Interfaces;
using CylaLia.ProcessForce.UI.Events.Helpers.Managers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskContextMenuInitializer : ApplicationRightClickEvent
    {
        public TaskContextMenuInitializer() : base()
        {
            // One manager lives as long as this object, so the before and after handlers share its
            // state.
            _contextMenuManager = new ContextMenuManager(false);            
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_Task")
                {
                    Form form = eventInfo.CurrentForm;
                    try
                    {
                        _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                        // Matrix entries are added only for items DORBEFEN_TSK1 and DORBEFEN_TSK4;
                        // any other item gets only the general menu.
                        if (eventInfo.ItemUID == "DORBEFEN_TSK1" || eventInfo.ItemUID == "DORBEFEN_TSK4")
                        {
                            // The matrix collection is built on the first qualifying right-click
                            // and reused for every later one.
                            if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                                MatrixContextMenuManager.InitializeMatrixCollection();
                            MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                        }
                        // Finalization comes after all entries are added, matrix entries included.
                        _contextMenuManager.FinalInitializeMenu(form);
                    }
                    finally
                    {
                        // This runs in finally, so the COM reference is released even if building
                        // the menu throws.
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch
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
                    Form form = eventInfo.CurrentForm;
                    try
                    {
                        // This is the same manager that prepared the menu before the click.
                        _contextMenuManager.AfterRightClickEx(form);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
