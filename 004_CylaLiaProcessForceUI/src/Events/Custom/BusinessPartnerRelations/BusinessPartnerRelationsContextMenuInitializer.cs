/*
 * Before the context menu opens on the "iprBPRel" item of the "DORBEFEN_BPRel" form, the shared
 * matrix menu data is set up so the Add and Delete entries exist for the click handler to act on.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers;

    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnerRelationsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_BPRel" && eventInfo.ItemUID == "iprBPRel")
            {
                // The shared matrix collection is built lazily on the first right-click and reused
                // afterwards.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                // The menu fetched with id "1280" is passed by reference together with the form
                // type and event info, so InitializeContextMenu can attach entries for this form.
                SAPbouiCOM.MenuItem standardMenu = ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref standardMenu);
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
