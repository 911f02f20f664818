/*
 * Builds the right-click menu for the DORBEFEN_OlProdTepl form. Each right-click outside view mode
 * runs the manager's before-step, initializes the shared matrix collection if needed, adds the
 * matrix entries through the creation manager and finishes the menu. The after-click then hands
 * the form back to the same manager instance.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System;

using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;


namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    internal class OrderlessProductionTemplateMenuInitializer : ApplicationRightClickEvent
    {
        public OrderlessProductionTemplateMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (!formTypeEx.Equals("DORBEFEN_OlProdTepl"))
                return;
            Form oForm = eventInfo.CurrentForm;
            // No custom entries are built while the form is in view mode.
            if (oForm.Mode == BoFormMode.fm_VIEW_MODE)
                return;
            _contextMenuManager.BeforeRightClickEx(oForm, eventInfo);

            // The matrix collection is static state, so it is set up only on the first right-click
            // that reaches this point.
            if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                MatrixContextMenuManager.InitializeMatrixCollection();

            MatrixContextMenuManager.InitializeContextMenuEx(oForm.TypeEx, eventInfo, _contextMenuManager.CreationManager);
            _contextMenuManager.FinalInitializeMenu(oForm);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
        }
    }
}
