/*
 * Builds the right-click menu for DORBEFEN_IgdTmpl forms. Before the menu opens, it prepares the
 * matrix context menu for clicks on mtxIgd or mtxNut and adds a per-form Find Item Details entry.
 * After the click, it removes that entry, so the two handlers work as a pair.
 */
#region References
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
#endregion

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
                    {
                        if (eventInfo.ItemUID == "mtxIgd" || eventInfo.ItemUID == "mtxNut")
                        {
                            // The matrix collection is set up on the first qualifying right-click
                            // and reused after that.
                            if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            {
                                MatrixContextMenuManager.InitializeMatrixCollection();
                            }
                            var menu = ConnectionHolder.Application.Menus.Item("1280");
                            MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menu);
                        }
                    }

                    var form = eventInfo.CurrentForm;

                    // The id joins ItemDetailsMenuId with the form's UID, so each open form gets
                    // its own entry; the Exists check prevents adding the same id twice.
                    if (!form.Menu.Exists(ItemDetailsMenuId + eventInfo.FormUID))
                    {
                        form.Menu.Add(ItemDetailsMenuId + eventInfo.FormUID, "Find Item Details",
                            BoMenuType.mt_STRING, 1);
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
                    // The entry is removed here, so it is added again on each right-click rather
                    // than kept on the form.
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
