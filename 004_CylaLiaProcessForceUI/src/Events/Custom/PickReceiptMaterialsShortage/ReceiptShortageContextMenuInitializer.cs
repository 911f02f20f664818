/*
 * Adds one string entry to the right-click menu of DORBEFEN_ReceiptShortage forms. The constructor
 * registers the entry once. On each right-click, the before handler prepares and finally
 * initializes the menu, and the after handler records the clicked row before the manager's after
 * step.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptMaterialsShortage
{
    [EnableEvent("DORBEFEN_ReceiptShortage")]
    class ReceiptShortageContextMenuInitializer : ApplicationRightClickEvent
    {
        public ReceiptShortageContextMenuInitializer() : base()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // One constant serves as both ID and caption, and ItemChosen is the callback for this
            // entry.
            _contextMenuManager.Add(new ContextMenuItem(ReceiptShortageDetailsMenuUID, ReceiptShortageDetailsMenuUID, ContextMenuType.String, ContextMenuItemType.Static, ItemChosen, null), 0);
        }

        /// <summary>
        /// Menu callback; it takes no action and returns true.
        /// </summary>
        private bool ItemChosen(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return true;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Each handler re-checks the form type, so other forms get no entry.
            if (formTypeEx == "DORBEFEN_ReceiptShortage")
            {
                _contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ReceiptShortage")
            {
                // Stores the clicked row under rowNumber for this form type, overwriting any
                // earlier right-click's row.
                FormDataHolder.SetResource<object>("DORBEFEN_ReceiptShortage", "rowNumber", eventInfo.Row);
                _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
            }
        }
    }
}
