/*
 * Handles right-clicks on forms of type DORBEFEN_IgdTmpl. Before the menu opens, it prepares
 * matrix context-menu entries when the click lands on the mtxIgd or mtxNut matrix, and it adds a
 * "Find Item Details" entry to the form. After the click, it removes that entry again. The entry
 * id joins ItemDetailsMenuId with the form's UID, so each open form gets its own entry.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    [Log]

    internal class IngredientTemplateContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_IgdTmpl")
                {
                    if (eventInfo.ItemUID == "mtxIgd" || eventInfo.ItemUID == "mtxNut")
                    {
                        // The matrix collection is set up lazily on the first matrix right-click;
                        // later clicks skip this step.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        var contextMenu = ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref contextMenu);
                    }
                    var form = eventInfo.CurrentForm;
                    // Checking first means a repeated before-event never adds the same entry id
                    // twice.
                    if (!form.Menu.Exists(ItemDetailsMenuId + eventInfo.FormUID))
                    {
                        form.Menu.Add(ItemDetailsMenuId + eventInfo.FormUID, "Find Item Details"
                        , BoMenuType.mt_STRING, 1);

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
                    // The removal is guarded, so an after-event on a form where the entry is
                    // already gone passes without error.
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
