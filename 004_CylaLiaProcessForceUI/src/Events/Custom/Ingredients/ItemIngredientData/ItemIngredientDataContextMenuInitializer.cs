/*
 * Before the right-click menu opens on the item ingredient data form, sets up the shared matrix
 * context menu for six grids on that form. The first right-click on any of these grids builds the
 * manager's matrix collection, and later clicks reuse it. The menu the handler later responds to
 * is configured here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    [LogTrace()]
    internal class ItemIngredientDataContextMenuInitializer : ApplicationRightClickEvent
    {
        #region OnRightClickBefore

        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Other form types are skipped, so the menu is only prepared for this form.
            if (formTypeEx == "DORBEFEN_ItmIgdData")
            {
                // Right-clicks on any other item leave the context menu as it is.
                if (eventInfo.ItemUID == "mtxAlg" ||
                   eventInfo.ItemUID == "grdCerts" ||
                   eventInfo.ItemUID == "mtxClass" ||
                   eventInfo.ItemUID == "mtxIgd" ||
                   eventInfo.ItemUID == "mtxNut" ||
                   eventInfo.ItemUID == "mtxSpec")
                {
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    SAPbouiCOM.MenuItem oMenus;
                    // The application menu with ID 1280 is passed by reference so
                    // InitializeContextMenu can change it for the grid that was clicked.
                    oMenus = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref oMenus);
                }
            }
        }

        #endregion OnRightClickBefore

        #region OnRightClickAfter

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        #endregion OnRightClickAfter
    }
}
