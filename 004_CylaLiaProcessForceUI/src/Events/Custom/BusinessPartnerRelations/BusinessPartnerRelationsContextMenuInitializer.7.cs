/*
 * Before a right-click on the matrix item "iprBPRel" of form type "DORBEFEN_BPRel", builds the
 * matrix context menu. The shared matrix collection is set up first, and then menu "1280" is
 * passed to MatrixContextMenuManager to fill.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    class BusinessPartnerRelationsContextMenuInitializer : ApplicationRightClickEvent
    {

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Both the form type and the item are checked, so right-clicks elsewhere on the form
            // leave the menu unchanged.
            if (formTypeEx == "DORBEFEN_BPRel" && eventInfo.ItemUID == "iprBPRel")
            {
                // The collection is set up lazily on the first matching right-click and reused
                // afterwards.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                var emptyMenu = ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref emptyMenu);               
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Reacts to a different form type from the one handled before the click.
            if(formTypeEx == "DORBEFEN_ItemPrp")
            {
                var emptyMenu = ConnectionHolder.Application.Menus.Item("1280");
            }
        }
    }
}
