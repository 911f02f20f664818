/*
 * Sets up the matrix context menu before a right-click on item "iprBPRel" of form type
 * "DORBEFEN_BPRel". The manager's matrix collection is initialized on the first such click only,
 * and menu "1280" is then handed to the manager to be prepared for that click.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using Diagnostics;
    using Helpers;
    using SAPbobsCOM;
    using SAPbouiCOM;
    using FormHelper = CylaLia.Core.UI.FormHelper;

    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnerRelationsContextMenuInitializer : ApplicationRightClickEvent
    {
        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_BPRel" &&
                eventInfo.ItemUID == "iprBPRel")
            {
                // The flag makes this initialization run once, with later right-clicks reusing the
                // same collection.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }
                var menu = ConnectionHolder.Application.Menus.Item("1280");
                // The menu is passed by reference, so the manager may replace the object held in
                // menu.
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menu);
            }
        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
            // This check matches form type "DORBEFEN_ItemPrp", not the relations form handled
            // above.
            if (formTypeEx == "DORBEFEN_ItemPrp")
            {
                var menu = ConnectionHolder.Application.Menus.Item("1280");
            }
        }
    }
}
