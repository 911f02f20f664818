/*
 * Builds the right-click menu for DORBEFEN_TempCheck forms through one ContextMenuManager held per
 * handler instance. Before the menu opens, the manager prepares it. Grid row entries are then
 * added when the click is on DORBEFEN_TCH1, and the menu is finalized. After the click, the
 * manager runs its after step. The matrix collection is set up on the first grid right-click if it
 * is not yet initialized.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    /// <summary>
    /// Builds the right-click menu for DORBEFEN_TempCheck forms. Row add and delete entries appear
    /// only on the DORBEFEN_TCH1 grid.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TempCheck")]
    class TemplateCheckpointContextMenuInitializer : ApplicationRightClickEvent
    {
        public TemplateCheckpointContextMenuInitializer()
        {
            // Both right-click handlers use this one manager, so its before and after steps act on
            // shared state.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Events for any other form type return without touching the menu or the form.
            if (formTypeEx == "DORBEFEN_TempCheck")
            {
                var SAPForm = eventInfo.CurrentForm;
                
                try
                {
                    
                    // Order matters here. The manager's before step runs first, grid entries are
                    // added through its CreationManager next, and FinalInitializeMenu closes the
                    // menu last.
                    _contextMenuManager.BeforeRightClickEx(SAPForm, eventInfo);


                    if (eventInfo.ItemUID == "DORBEFEN_TCH1")
                    {
                        // The shared matrix collection is initialized only while its flag reports
                        // that it is not yet set up, and this happens before any grid entries are
                        // built.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }

                    _contextMenuManager.FinalInitializeMenu(SAPForm);

                }
                finally
                {

                    // The form taken from the event is released even if building the menu throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(SAPForm);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_TempCheck")
            {
                var SAPForm = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.AfterRightClickEx(SAPForm);
                    

                }
                finally
                {

                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(SAPForm);
                }
            }
        }
    }
}
