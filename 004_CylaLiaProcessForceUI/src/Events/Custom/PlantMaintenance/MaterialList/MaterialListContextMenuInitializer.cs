/*
 * Builds the right-click menu for the DORBEFEN_MatList form through one context menu manager
 * shared by two handlers. Before the menu opens, the manager prepares it, matrix row entries are
 * added when the click is on the grid, and the menu is then finalized. After the click, the same
 * manager handles the follow-up for that form.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    /// <summary>
    /// Each handler also checks formTypeEx against this form type and does nothing for any other
    /// form.
    /// </summary>
    [EnableEvent("DORBEFEN_MatList")]
    class MaterialListContextMenuInitializer : ApplicationRightClickEvent
    {
        public MaterialListContextMenuInitializer() : base()
        {
            // The same manager instance serves both the before and after handlers.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_MatList")
                {
                    Form form;
                    form = eventInfo.CurrentForm;
                    try
                    {
                        // The steps run in a fixed order: this call starts the menu, row entries
                        // are added through its CreationManager, and FinalInitializeMenu runs
                        // last.
                        _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                        // Row entries are added only when the click lands on the DORBEFEN_MLT1 grid;
                        // elsewhere the menu keeps just the standard entries.
                        if (eventInfo.ItemUID == "DORBEFEN_MLT1")
                        {
                            // The matrix collection is set up on the first right-click over the
                            // grid and reused by later clicks.
                            if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                                MatrixContextMenuManager.InitializeMatrixCollection();
                            MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                        }

                        _contextMenuManager.FinalInitializeMenu(form);
                    }
                    finally
                    {
                        // Released in finally so the COM reference to the form is freed even when
                        // building the menu throws.
                        Tools.Memory.ReleaseComObject(form);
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
                if (formTypeEx == "DORBEFEN_MatList")
                {
                    Form form;
                    form = eventInfo.CurrentForm;
                    try
                    {
                        // Only the form is passed here, unlike the before handler, which also gets
                        // the click details.
                        _contextMenuManager.AfterRightClickEx(form);
                    }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(form);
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
