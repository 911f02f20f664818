/*
 * Builds the right-click menu for the ingredient template form and tidies up after it. Before the
 * menu opens, a right-click on either of two matrices sets up the shared matrix menu collection if
 * it is not ready yet. It then hangs that collection's entries off the application menu with UID
 * 1280. Any right-click on the form also adds a per-form "Find Item Details" entry if it is
 * absent. After the right-click, that entry is removed again.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent(EnabledForm)]
    internal class IngredientTemplateContextMenuInitializer : ApplicationRightClickEvent
    {
        private const string EnabledForm = "DORBEFEN_IgdTmpl";
        private const string ItemRowMatrixUID = "mtxIgd";
        private const string NutRowMatrixUID = "mtxNut";
        // Prefix of the "Find Item Details" entry's UID; the menu event handler looks for it.
        private const string ItemDetailsMenuId = "IngredientTmplItmDtlMenuID";

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
            try
            {
                if (formTypeEx == EnabledForm)
                {
                    if (eventInfo.ItemUID == ItemRowMatrixUID || eventInfo.ItemUID == NutRowMatrixUID)
                    {
                        // The collection is shared state on the manager, so it is built only on
                        // the first matrix right-click.
                        if (MatrixContextMenuManager.IsMatrixCollectionInitialized is false)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        var anchorMenu = ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref anchorMenu);
                    }

                    // This runs for any right-click on the form, not only on the two matrices.
                    var form = eventInfo.CurrentForm;
                    // The FormUID suffix keeps the entry unique per open form, and the Exists
                    // check stops a duplicate UID from being added.
                    if (!form.Menu.Exists(ItemDetailsMenuId + eventInfo.FormUID))
                    {
                        form.Menu.Add(ItemDetailsMenuId + eventInfo.FormUID, @"Find Item Details",
                            BoMenuType.mt_STRING, 1);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
            try
            {
                if (formTypeEx == EnabledForm)
                {
                    var form = eventInfo.CurrentForm;
                    // The check skips removal when the entry was never added, for example if the
                    // add failed.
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
