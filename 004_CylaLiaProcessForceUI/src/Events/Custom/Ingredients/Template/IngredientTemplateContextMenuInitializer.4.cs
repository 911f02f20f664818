/*
 * Builds the right-click menu for the DORBEFEN_IgdTmpl form. Before the menu opens, a right-click
 * on the mtxIgd or mtxNut matrix gets its matrix entries from MatrixContextMenuManager. Any
 * right-click on the form also adds a "Find Item Details" entry, which the after handler removes
 * again. Both handlers build the same ID from ItemDetailsMenuId plus the form's UID, so the entry
 * is separate for each open form.
 */
using System;
using CylaLia.Core.Authorization;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.Extensions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateContextMenuInitializer
        : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(
            ref global::CylaLia.Core.UI.Events.PContextMenuInfo eventInfo
            , bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if ((formTypeEx == "DORBEFEN_IgdTmpl"))
                {
                    if ((eventInfo.ItemUID == "mtxIgd")
                        || (eventInfo.ItemUID == "mtxNut"))
                    {

                        // The matrix collection is set up on the first matrix right-click and
                        // reused after that.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }


                        // Menu 1280 is passed by reference together with the form type and click
                        // details.
                        MenuItem MenuCopy = ConnectionHolder.Application.Menus.Item("1280");

                        MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref MenuCopy);
                    }

                    Form form = eventInfo.CurrentForm;


                    // Checking first keeps the ID from being added twice if it is still present;
                    // position 1 places it near the top.
                    if (!form.Menu.Exists(ItemDetailsMenuId + eventInfo.FormUID))
                    {
                        form.Menu.Add(ItemDetailsMenuId + eventInfo.FormUID, "Find Item Details", BoMenuType.mt_STRING, 1);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(
           ref global::CylaLia.Core.UI.Events.PContextMenuInfo eventInfo
           , bool BubbleEvent, string formTypeEx)
        {
            try
            {

                if ((formTypeEx == "DORBEFEN_IgdTmpl"))
                {
                    Form form = eventInfo.CurrentForm;

                    // The entry is removed whether or not it was chosen, so the before handler
                    // adds it fresh on each right-click.
                    if (form.Menu.Exists(ItemDetailsMenuId + eventInfo.FormUID))
                    {
                        form.Menu.RemoveEx(ItemDetailsMenuId + eventInfo.FormUID);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
