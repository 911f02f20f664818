/*
 * Adds ingredient template context-menu entries when the user right-clicks the form and removes
 * them afterwards. In the before handler, right-clicks on the ingredient or nutrient matrix get
 * matrix menu items built on menu "1280", and a per-form "Find Item Details" entry is added. The
 * after handler removes that entry again, so the two handlers work as a pair.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Menu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.Structures;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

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
                        // The matrix collection is built only on the first matrix right-click and
                        // reused after that.
                        if (!(MatrixContextMenuManager.IsMatrixCollectionInitialized))
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        var menu = ConnectionHolder.Application.Menus.Item("1280");
                        MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menu);
                    }

                    Form form = eventInfo.CurrentForm;
                    // The ID joins ItemDetailsMenuId with the form UID, so each open form gets its
                    // own entry. The Exists check avoids adding a duplicate.
                    if (!form.Menu.Exists(ItemDetailsMenuId + eventInfo.FormUID))
                    {
                        // Added as a plain string item at position 1.
                        form.Menu.Add(ItemDetailsMenuId + eventInfo.FormUID, "Find Item Details", BoMenuType.mt_STRING, 1);
                    }
                }
            }

            catch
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

                    Form form = eventInfo.CurrentForm;
                    // Uses the same form-specific ID as the before handler. The check skips
                    // RemoveEx when no entry exists.
                    if (form.Menu.Exists(ItemDetailsMenuId + eventInfo.FormUID))
                    {
                        form.Menu.RemoveEx(ItemDetailsMenuId + eventInfo.FormUID);
                    }
                }
            }


            catch
            {
                throw;
            }
        }
    }

}
