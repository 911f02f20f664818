/*
 * Prepares the shared matrix context menu when the user right-clicks the "iprBPRel" item on the
 * "DORBEFEN_BPRel" form. It first sets up the helper's matrix collection if needed, then hands
 * menu "1280", the form type and the click details to the helper.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnerRelationsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Both the form type and the item id must match, so right-clicks elsewhere on the form
            // leave the menu alone.
            if (formTypeEx == "DORBEFEN_BPRel" && eventInfo.ItemUID == "iprBPRel")
            {
                // The initialized flag is static state on the helper, so the collection is set up
                // only on the first right-click that matches.
                if (!CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                }

                // The menu item is passed by ref to the helper together with the form type and the
                // click info.
                SAPbouiCOM.MenuItem miMainMenuItem = ConnectionHolder.Application.Menus.Item("1280");

                CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref miMainMenuItem);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ItemPrp")
            {
                SAPbouiCOM.MenuItem miMainMenuItem = ConnectionHolder.Application.Menus.Item("1280");
            }
        }
    }
}
