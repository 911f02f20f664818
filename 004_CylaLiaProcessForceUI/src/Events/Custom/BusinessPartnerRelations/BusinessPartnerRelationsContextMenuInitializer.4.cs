namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.Core.UI.Attributes;

    using SAPbouiCOM;

    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnerRelationsContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Add context menu items.
        /// </summary>
        /// <param name="eventInfo">Information about the context right click event.</param>
        /// <param name="BubbleEvent"><see langword="true"/> if the default events should be handled after default context menu event, <see langword="false"/> if default context menu event should be cancelled.</param>
        /// <param name="formTypeEx">ID of a form where context menu item is initialized</param>
        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Executed when the context menu is initialized
            if (formTypeEx == "DORBEFEN_BPRel" && eventInfo.ItemUID == "iprBPRel")
            {
                // The shared matrix collection is built once, on the first right-click that
                // reaches this form and item.
                if (MatrixContextMenuManager.IsMatrixCollectionInitialized == false)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                // The menu with UID "1280" is the parent under which the context menu entries are
                // placed.
                MenuItem parent = ConnectionHolder.Application.Menus.Item("1280");

                // The parent is passed by reference because the manager adds its entries to it.
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref parent);
            }
        }

        /// <summary>
        /// Handles the right click event after it was processed.
        /// </summary>
        /// <param name="eventInfo">Information about the context right click event.</param>
        /// <param name="BubbleEvent"><see langword="true"/> if the default events should be handled after default context menu event, <see langword="false"/> if default context menu event should be cancelled.</param>
        /// <param name="formTypeEx">ID of a form where context menu item is initialized</param>
        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // This checks a different form type from the one set on the class, and the menu item
            // it fetches is not used afterwards.
            if (formTypeEx == "DORBEFEN_ItemPrp")
            {
                MenuItem parent = ConnectionHolder.Application.Menus.Item("1280");
            }
        }
    }
}
