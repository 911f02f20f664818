/*
 * Builds the right-click menu for form type "DORBEFEN_OlProd": before a click on a form not in
 * view mode, it prepares the menu, fills the shared matrix menu collection once, adds matrix
 * entries, then finalizes; the after-click step goes to the same manager.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
 
    class OrderlessProductionDocumentMenuInitializer : ApplicationRightClickEvent
    {
        private CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager _contextMenuManager;
        public OrderlessProductionDocumentMenuInitializer() : base()
        {
            // One manager is kept for this handler's lifetime, so the before-click and after-click
            // steps share its state.
            _contextMenuManager = new ContextMenuManager(false);

        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx.Equals("DORBEFEN_OlProd"))
            {
                Form form = eventInfo.CurrentForm;
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                    // The matrix collection is static, so it is filled only on the first
                    // qualifying right-click.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                    _contextMenuManager.FinalInitializeMenu(form);

                }
            }

        }


        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Runs without the form type check used before the click.
            _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
        }
    }
}
