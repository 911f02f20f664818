/*
 * Prepares the context menu when the user right-clicks the mtxAlg, mtxSpec or mtxClass matrix or
 * the grdCerts grid on the ingredient master data form. The manager's matrix collection is set up
 * on the first such click, and menu 1280 is then handed to the manager to fill in. The menu-click
 * handler acts on this menu's Add and Delete choices.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_IgdMasterData")
                {
                    if (eventInfo.ItemUID == "mtxAlg" || eventInfo.ItemUID == "mtxSpec" || eventInfo.ItemUID == "mtxClass" || eventInfo.ItemUID == "grdCerts")
                    {
                        // The flag keeps the collection from being initialized more than once.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        // Menu 1280 is taken from the running application and passed by ref to
                        // InitializeContextMenu, together with the form type and the click info.
                        MenuItem masterDataSubMenu = ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref masterDataSubMenu);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
