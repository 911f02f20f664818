/*
 * Before the client shows a right-click menu, the handler checks that the click hit the iprBPRel
 * item of the DORBEFEN_BPRel form. If so, it has MatrixContextMenuManager build the context menu
 * entries on menu "1280".
 */
using SAPbouiCOM;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    class BusinessPartnerRelationsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            #region User code

            // Both the form type and the item id must match; right-clicks anywhere else leave the
            // menu as the client built it.
            if (formTypeEx == "DORBEFEN_BPRel" && eventInfo.ItemUID == "iprBPRel")
            {
                // The shared matrix collection is set up on the first matching click and reused
                // after that.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized) MatrixContextMenuManager.InitializeMatrixCollection();

                MenuItem oMenuItem = ConnectionHolder.Application.Menus.Item("1280");

                // The menu item is passed by ref, so the manager may replace the reference it
                // holds.
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref oMenuItem);
            }

            #endregion
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            #region User code

            if (formTypeEx == "DORBEFEN_ItemPrp")
            {
                MenuItem oMenuItem = ConnectionHolder.Application.Menus.Item("1280");
            }

            #endregion
        }
    }
}
