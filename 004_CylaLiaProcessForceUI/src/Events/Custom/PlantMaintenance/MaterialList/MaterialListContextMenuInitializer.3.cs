/*
 * Builds the right-click context menu for forms of type "DORBEFEN_MatList". Before the menu opens,
 * the context menu manager prepares it for the form. It adds matrix entries when the click is on
 * item "DORBEFEN_MLT1", then finalizes the menu. After the click, the same manager does its
 * after-click handling.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    class MaterialListContextMenuInitializer : ApplicationRightClickEvent
    {
        public MaterialListContextMenuInitializer()
        {
            // Created once per instance and reused by both handlers, so before- and after-click
            // calls work on the same manager.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Clicks on any other form type pass through without touching the menu.
                if (formTypeEx == "DORBEFEN_MatList")
                {
                    Form form = eventInfo.CurrentForm;
                    try
                    {
                        _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                        if (eventInfo.ItemUID == "DORBEFEN_MLT1")
                        {
                            // The matrix collection is static state, built on the first
                            // right-click on the matrix and reused after that.
                            if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            {
                                MatrixContextMenuManager.InitializeMatrixCollection();
                            }
                            MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                        }
                        // Runs for every item on this form, after the general setup and any matrix
                        // setup.
                        _contextMenuManager.FinalInitializeMenu(form);
                    }
                    finally
                    {
                        // Releases the COM form even when menu setup throws; the exception still
                        // reaches the caller.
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
                if (formTypeEx == "DORBEFEN_MatList")
                {
                    Form form = eventInfo.CurrentForm;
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
