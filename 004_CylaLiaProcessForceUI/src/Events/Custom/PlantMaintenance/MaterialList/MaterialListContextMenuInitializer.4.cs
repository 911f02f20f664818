/*
 * Builds the right-click context menu for the "DORBEFEN_MatList" form. Before the menu opens, the
 * shared context menu manager prepares it, adds matrix entries when item "DORBEFEN_MLT1" is
 * clicked, and then finalizes it. After the click, the same manager handles the follow-up work.
 * Each handler releases the COM form it reads from the event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    internal class MaterialListContextMenuInitializer : ApplicationRightClickEvent
    {
        public MaterialListContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Other form types are ignored, so the shared manager only ever sees this form.
            if (formTypeEx == "DORBEFEN_MatList")
            {
                Form form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    if (eventInfo.ItemUID == "DORBEFEN_MLT1")
                    {
                        // The matrix collection is built once, on the first right-click, and is
                        // reused after that.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        // Passing the manager's CreationManager makes the matrix entries land in
                        // the menu that FinalInitializeMenu completes.
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                    _contextMenuManager.FinalInitializeMenu(form);
                }
                finally
                {
                    // Runs in finally, so the form is released even when building the menu throws.
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MatList")
            {
                Form form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.AfterRightClickEx(form);
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
