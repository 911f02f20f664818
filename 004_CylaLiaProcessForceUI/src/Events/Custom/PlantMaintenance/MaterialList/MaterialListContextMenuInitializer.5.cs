/*
 * Builds the right-click context menu for forms of type "DORBEFEN_MatList". Before the menu opens,
 * the shared manager prepares it, matrix-specific entries are added when the click is on item
 * "DORBEFEN_MLT1", and the menu is finalized. After the click, the form is passed to the manager's
 * after-click handler.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    class MaterialListContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Right-clicks on any other form type return before the form COM object is read.
            if (formTypeEx != "DORBEFEN_MatList")
                return;
            var uiApplication = eventInfo.CurrentForm;
            try
            {
                _contextMenuManager.BeforeRightClickEx(uiApplication, eventInfo, null);
                if (eventInfo.ItemUID == "DORBEFEN_MLT1")
                {
                    // The static matrix collection is built on the first matrix right-click, and
                    // later clicks reuse it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                }
                // The menu is finalized on every right-click on this form, whether or not matrix
                // entries were added.
                _contextMenuManager.FinalInitializeMenu(uiApplication);
            }
            finally
            {
                // The form COM object is released even if a menu call throws.
                Memory.ReleaseComObject(uiApplication);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx != "DORBEFEN_MatList")
                return;
            var uiApplication = eventInfo.CurrentForm;
            try
            {
                _contextMenuManager.AfterRightClickEx(uiApplication);
            }
            finally
            {
                Memory.ReleaseComObject(uiApplication);
            }
        }


        public MaterialListContextMenuInitializer()
        {
            // Both right-click handlers share this one manager instance.
            _contextMenuManager = new ContextMenuManager(false);
        }
    }
}
