/*
 * Prepares the matrix context menu when the "ipgSubMtx" matrix on the item property group form is
 * right-clicked, before the menu opens. The manager's matrix collection is built only on the first
 * such click. Menu "1280" is then passed by reference to the manager, together with the form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ItemPrpGrp")
            {
                SAPbouiCOM.Form CurrentForm = eventInfo.CurrentForm;
                if (eventInfo.ItemUID == "ipgSubMtx")
                {
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    var contextMenu = ConnectionHolder.Application.Menus.Item("1280");

                    MatrixContextMenuManager.InitializeContextMenu(CurrentForm.TypeEx, eventInfo, ref contextMenu);
                }
            }
        }

        /// <summary>
        /// Nothing is done after the right click.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
