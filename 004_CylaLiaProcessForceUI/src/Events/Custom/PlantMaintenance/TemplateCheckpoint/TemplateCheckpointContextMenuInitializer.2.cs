/*
 * Handles right-click events for forms of type "DORBEFEN_TempCheck", building a context menu
 * before it opens and handing the after-click step to the same ContextMenuManager. The before
 * handler lets the manager start, adds matrix-specific entries only when the click lands on item
 * "DORBEFEN_TCH1", and then finalizes the menu. The after handler only forwards the form. Each
 * handler releases the form's COM object in a finally block.
 */
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TempCheck")]
    class TemplateCheckpointContextMenuInitializer : global::CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        /// <summary>
        /// One manager per initializer instance, shared by both the before and after handlers.
        /// </summary>
        private ContextMenuManager _contextMenuManager;
        public TemplateCheckpointContextMenuInitializer()
            : base()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_TempCheck")
                {
                    global::SAPbouiCOM.Form Form = eventInfo.CurrentForm;
                    try
                    {
                        _contextMenuManager.BeforeRightClickEx(Form, eventInfo, null);
                        if (eventInfo.ItemUID == "DORBEFEN_TCH1")
                        {
                            // The matrix collection is set up only if it is not yet initialized,
                            // before entries are added through the manager's CreationManager.
                            if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                                Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                            Helpers.MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                        }

                        // Runs for every right-click on this form type, whether or not the matrix
                        // branch ran, after all entries are added.
                        _contextMenuManager.FinalInitializeMenu(Form);
                    }
                    finally
                    {
                        // Releasing in finally frees the COM reference even when menu building
                        // throws; the outer catch rethrows the exception unchanged.
                        global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
                    }
                }
            }
            catch
            {
                throw;
            }

        }

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_TempCheck")
                {
                    global::SAPbouiCOM.Form Form = eventInfo.CurrentForm;
                    try
                    {
                        _contextMenuManager.AfterRightClickEx(Form);
                    }
                    finally
                    {
                        global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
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
