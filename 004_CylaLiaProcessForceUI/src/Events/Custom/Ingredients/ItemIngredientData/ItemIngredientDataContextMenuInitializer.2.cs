/*
 * Prepares the context menu before it opens when the user right-clicks one of six matrices or
 * grids on the item ingredient data form. The shared matrix collection is built on first use. Then
 * menu 1280 is passed by reference to MatrixContextMenuManager, which sets up the menu for that
 * form and item.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal class ItemIngredientDataContextMenuInitializer: ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The form type is checked again here, so other forms that reach this event are
            // ignored.
            if (formTypeEx == "DORBEFEN_ItmIgdData")
            {
                if (eventInfo.ItemUID == "mtxAlg" ||
                    eventInfo.ItemUID == "grdCerts" ||
                    eventInfo.ItemUID == "mtxClass" ||
                    eventInfo.ItemUID == "mtxIgd" ||
                    eventInfo.ItemUID == "mtxNut" ||
                    eventInfo.ItemUID == "mtxSpec")
                {
                    // The collection is built only once and reused by later right-clicks.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    var contextMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx,eventInfo,ref contextMenuItem);
                    
                }
            }
        }

        /// <summary>
        /// The body is empty, so nothing runs after the menu is shown.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
