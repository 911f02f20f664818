/*
 * Builds the right-click context menu for the ipgSubMtx matrix on the item property group form. It
 * attaches the menu under application menu 1280 through MatrixContextMenuManager, whose Add and
 * Delete entries the click handler for this form type later acts on.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ItemPrpGrp")
                {
                    var form = eventInfo.CurrentForm;

                    // Right-clicks on any other item of the form get no matrix menu.
                    if (eventInfo.ItemUID == "ipgSubMtx")
                    {
                        // The shared matrix collection is set up lazily on the first matrix
                        // right-click, before any context menu is built from it.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        // The parent menu is passed by reference together with the form type and
                        // click info.
                        MenuItem miParent = ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref miParent);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
