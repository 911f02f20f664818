/*
 * Builds the matrix context menu when the user right-clicks the matrix item on the relations form,
 * before the client shows its menu. The shared matrix collection is set up on the first matching
 * right-click. The menu is then built under the root entry taken from the application's menus.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    class BusinessPartnerRelationsContextMenuInitializer : ApplicationRightClickEvent
    {
        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Both the form type and the item id must match, so right-clicks elsewhere on the form
            // get no extra entries.
            if (formTypeEx == "DORBEFEN_BPRel" && eventInfo.ItemUID == "iprBPRel")
            {
                // The flag sits on the manager class itself, so later right-clicks skip the
                // collection setup.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                    MenuItem contextFormRoot = ConnectionHolder.Application.Menus.Item("1280");
                // The root entry is passed by reference together with the click info, so the
                // manager can place its entries for this form type and item.
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref contextFormRoot);
            }

        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ItemPrp")
            {
                ConnectionHolder.Application.Menus.Item("1280");
            }

        }
    }
}
