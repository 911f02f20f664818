/*
 * Prepares the matrix context menu when the user right-clicks the "iprBPRel" item on the
 * "DORBEFEN_BPRel" form, so that the add and delete clicks handled by the companion event handler
 * can occur. The shared matrix collection is built on the first such right-click and reused after
 * that.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations 
{
    [EnableEvent("DORBEFEN_BPRel")]
    class BusinessPartnerRelationsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_BPRel")
            {
                if (eventInfo.ItemUID == "iprBPRel")
                {
                    // The flag makes the collection set up once, not on every right-click.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    // Menu "1280" is passed by reference to InitializeContextMenu together with
                    // the form type and click details.
                    var uiMenu = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref uiMenu);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ItemPrp")
            {
                ConnectionHolder.Application.Menus.Item("1280");
            }
        }
    }
}
