/*
 * Builds the right-click menu for the ipgSubMtx matrix on DORBEFEN_ItemPrpGrp forms, whose row
 * actions the menu event handler later carries out.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ItemPrpGrp")
                {
                    var openedForm = eventInfo.CurrentForm;

                    if (eventInfo.ItemUID == "ipgSubMtx")
                    {
                        // The matrix collection is set up on the first matrix right-click and
                        // reused afterwards.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        { MatrixContextMenuManager.InitializeMatrixCollection(); }

                        // Menu 1280 is passed by ref, so InitializeContextMenu may change the
                        // reference as well as its entries.
                        var menu = ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(openedForm.TypeEx, eventInfo, ref menu);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing happens after the right-click; all menu setup is done beforehand.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
