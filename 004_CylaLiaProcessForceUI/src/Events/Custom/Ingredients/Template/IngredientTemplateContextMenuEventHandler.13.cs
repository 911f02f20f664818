/*
 * Supplies the context menus for ingredient-template forms. On right-click,
 * IngredientTemplateContextMenuInitializer sets up the row menu for the "mtxIgd" and "mtxNut"
 * matrices and adds a "Find Item Details" entry whose ID is ItemDetailsMenuId plus the form UID.
 * OnRightClickAfter removes that entry again. IngredientTemplateContextMenuEventHandler acts on
 * the clicked entry: it adds or deletes a row through MatrixContextMenuManager using a new
 * ingredient-template object, or it activates menu "DORBEFEN_1".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    /// <summary>
    /// Handles context-menu clicks for forms of type "DORBEFEN_IgdTmpl".
    /// </summary>
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal class IngredientTemplateContextMenuEventHandler : ApplicationContextMenuEvent
    {
        #region OnMenuClickBefore

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        #endregion OnMenuClickBefore

        #region OnMenuClickAfter

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // MatrixContextMenuManager classifies the clicked menu; add-row and delete are checked
            // before the item-details prefix.
            var t = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
            if (t == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                // A new template object is passed to AddRow, and the row menu is disposed after
                // each add.
                MatrixContextMenuManager.AddRow(menuEvent, Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (t == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID.StartsWith("IngredientTmplItmDtlMenuID"))
            {
                ConnectionHolder.Application.Menus.Item("DORBEFEN_1").Activate();
            }
        }

        #endregion OnMenuClickAfter
    }

    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal class IngredientTemplateContextMenuInitializer : ApplicationRightClickEvent
    {
        #region OnRightClickBefore

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Repeats the attribute's form-type filter, using the formTypeEx argument.
            if (formTypeEx == "DORBEFEN_IgdTmpl")
            {
                // The row menu is set up only for these two matrices; the item-details entry below
                // is added for any right-click on the form.
                if (eventInfo.ItemUID == "mtxIgd" || eventInfo.ItemUID == "mtxNut")
                {
                    // The shared matrix collection is initialized once, on the first matrix
                    // right-click.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    // The menu with UID "1280" is passed by ref to InitializeContextMenu.
                    MenuItem SAPMenu = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref SAPMenu);
                }

                Form form = eventInfo.CurrentForm;
                // The Exists check keeps a repeated right-click from adding the same menu ID
                // twice; the entry goes at position 1.
                if (!form.Menu.Exists(ItemDetailsMenuId + eventInfo.FormUID))
                    form.Menu.Add(ItemDetailsMenuId + eventInfo.FormUID, "Find Item Details", BoMenuType.mt_STRING, 1);
            }
        }

        #endregion OnRightClickBefore

        #region OnRightClickAfter

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_IgdTmpl")
            {
                Form form = eventInfo.CurrentForm;
                // Checking Exists first means that removing a menu the form does not have is never
                // attempted.
                if (form.Menu.Exists(ItemDetailsMenuId + eventInfo.FormUID))
                    form.Menu.RemoveEx(ItemDetailsMenuId + eventInfo.FormUID);
            }
        }

        #endregion OnRightClickAfter
    }
}
