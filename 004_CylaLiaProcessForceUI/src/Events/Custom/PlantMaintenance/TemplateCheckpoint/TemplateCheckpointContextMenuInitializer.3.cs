/*
 * Builds the right-click context menu for the DORBEFEN_TempCheck form. The before-event handler
 * lets the context menu manager prepare the menu, adds matrix entries when the click lands on
 * DORBEFEN_TCH1, then finalizes the menu. The after-event handler passes the same form to the
 * manager's after step. Both handlers release the form's COM reference when done.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [LogException]
    [EnableEvent("DORBEFEN_TempCheck")]
    internal class TemplateCheckpointContextMenuInitializer : ApplicationRightClickEvent
    {
        public TemplateCheckpointContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Right-clicks on any other form type are ignored.
            if (formTypeEx == "DORBEFEN_TempCheck")
            {
                var form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    if (eventInfo.ItemUID == "DORBEFEN_TCH1")
                    {
                        // The matrix collection is set up only when the flag says it has not been
                        // set up yet.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                    // Runs after any matrix entries are added, so they are part of the finished
                    // menu.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
                finally
                {
                    // Released in finally so the COM reference is freed even if building the menu
                    // throws.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public  override void OnRightClickAfter(ref  PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_TempCheck")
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
    }
}
