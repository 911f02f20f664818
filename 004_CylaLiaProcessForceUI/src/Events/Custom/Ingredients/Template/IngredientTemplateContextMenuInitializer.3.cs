/*
 * Prepares the ingredient template form's right-click menu. Before the menu opens, it sets up the
 * matrix context menu for the two matrices and adds a per-form "Find Item Details" entry. After
 * the click, it removes that entry again. The matrix collection is built lazily on first use and
 * then shared by later clicks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_IgdTmpl")
                {
                    if (eventInfo.ItemUID == "mtxIgd" || eventInfo.ItemUID == "mtxNut")
                    {
                        // The shared collection is built only once; later right clicks skip this
                        // step.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        // The application menu with ID "1280" is passed by reference as the source
                        // menu for the matrix context menu.
                        var sourceMenu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref sourceMenu);
                    }

                    var form = eventInfo.CurrentForm;
                    // The ID is suffixed with the form UID so each open form gets its own entry,
                    // and the Exists check stops repeated right clicks from adding it twice.
                    if (!form.Menu.Exists(ItemDetailsMenuId + eventInfo.FormUID))
                    {
                        form.Menu.Add(ItemDetailsMenuId + eventInfo.FormUID, "Find Item Details", SAPbouiCOM.BoMenuType.mt_STRING, 1);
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
                if (formTypeEx == "DORBEFEN_IgdTmpl")
                {
                    var form = eventInfo.CurrentForm;
                    // The entry is removed only if present, so it does not carry over to the next
                    // right click.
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
