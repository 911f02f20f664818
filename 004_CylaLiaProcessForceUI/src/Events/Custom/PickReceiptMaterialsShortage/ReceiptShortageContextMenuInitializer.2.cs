/*
 * Adds a details entry to the right-click menu of the receipt shortage form and remembers which
 * grid row was clicked. The constructor registers the entry once. Before the menu shows, the
 * manager builds it. After the click, the row is stored in FormDataHolder for the menu-click
 * handler to read.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Bridge;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptMaterialsShortage
{

    [EnableEvent("DORBEFEN_ReceiptShortage")]
    class ReceiptShortageContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// One manager per handler instance holds the single registered entry, which is reused on
        /// every right-click of this form type.
        /// </summary>
        private ContextMenuManager _contextMenuManager;
        private const string formType = "DORBEFEN_ReceiptShortage";
        private const string rowNumberKey = "rowNumber";
        private const string ReceiptShortageDetailsMenuUID = "DORBEFEN_ReceiptShortageDetails";

        public ReceiptShortageContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem(ReceiptShortageDetailsMenuUID, ReceiptShortageDetailsMenuUID, ContextMenuType.String, ContextMenuItemType.Static, ItemChosen));
        }

        /// <summary>
        /// Runs when the entry is chosen but only returns true, so looking up the item and opening
        /// the details form are left to the menu-click handler.
        /// </summary>
        bool ItemChosen(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return true;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == formType)
            {
                _contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo);
                _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == formType)
            {
                // The row must be stored before the menu is clicked, because the menu-click
                // handler reads this same formType and rowNumber pair to find the row.
                CylaLia.Core.UI.Tools.FormDataHolder.SetResource(formType, rowNumberKey, eventInfo.Row);
                _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
            }
        }
    }
}
