/*
 * Builds the right-click context menu for "DORBEFEN_Task" forms. A single ContextMenuManager,
 * created once per initializer, serves both the before and after right-click events. Before a
 * right-click it is prepared, matrix row entries are added for items DORBEFEN_TSK1 and
 * DORBEFEN_TSK4, and the menu is finalized. After a right-click it is handed the form again. The
 * form is released in each event.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    using DI = CylaLia.Core.DI;
    [EnableEvent("DORBEFEN_Task")]
    class TaskContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Kept across events so that the state built in OnRightClickBefore is available to
        /// OnRightClickAfter.
        /// </summary>
        private ContextMenuManager _contextMenuManager;

        public TaskContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Task")
            {
                Form form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    if (eventInfo.ItemUID == "DORBEFEN_TSK1" || eventInfo.ItemUID == "DORBEFEN_TSK4")
                    {
                        // The matrix collection is initialized only while it is not yet flagged as
                        // initialized.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                    // Runs for every right-clicked item, after any matrix entries have been added.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
                finally
                {
                    DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Task")
            {
                Form form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.AfterRightClickEx(form);

                }
                finally
                {
                    DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
