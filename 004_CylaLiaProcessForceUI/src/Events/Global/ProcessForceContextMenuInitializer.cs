/*
 * Adjusts a form's context menu just before it opens, then tidies up after the right-click.
 * OnRightClickBefore rewrites menu captions with translated words and records the clicked form and
 * item in static fields on this class, FormSettingsHolder and HelpConfigHandler. On the "150" form
 * type it also drops menu "5939". OnRightClickAfter clears ContextMenuFormUniqueId and hands the
 * event to MatrixContextMenuManager. On two form types it also disables some matrix menu entries.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using System.Text.RegularExpressions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.Tools.HelpConfigHandler;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    internal class ProcessForceContextMenuInitializer : ApplicationRightClickEvent
    {
        public static string ContextMenuFormUniqueId = string.Empty;

        public ProcessForceContextMenuInitializer()
        {
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Only cancels the event through SetBubbleEvent; the rest of this method still runs
            // for this form type.
            if (eventInfo.CurrentForm.TypeEx == "DORBEFEN_BTPert")
            {
                SetBubbleEvent(false);
            }

            Menus menus;
            try
            {
                menus = eventInfo.CurrentForm.Menu;
                if (menus.Count > 0)
                {
                    foreach (MenuItem menuItem in menus)
                    {
                        // Each caption is split on single spaces, and every word is tried on its
                        // own, so a caption "A B" leads to lookups of "A_CFL" and "B_CFL".
                        string[] array = menuItem.String.Split(' ');
                        string[] menuStrings = array;
                        foreach (string menuText in menuStrings)
                        {
                            // Words starting with either translated marker word are left
                            // untranslated.
                            if (!menuText.StartsWith(Translation.GetTranslatedMessage("DORBEFEN_CFL_1stWord")) && !menuText.StartsWith(Translation.GetTranslatedMessage("DORBEFEN_CFL_2ndWord")))
                            {
                                string translatedCFLMessage = Translation.GetTranslatedCFLMessage($"{menuText}_CFL");
                                // A result starting with "Translation with id" or an empty result
                                // counts as no translation, and the caption is left unchanged.
                                if (!translatedCFLMessage.StartsWith("Translation with id") && !string.IsNullOrEmpty(translatedCFLMessage))
                                {
                                    // Only whole space-separated occurrences of the word change.
                                    menuItem.String = Regex.Replace(menuItem.String, "(?<![^ ])" + Regex.Escape(menuText) + "(?![^ ])", m => translatedCFLMessage);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            // Set before the "F_1" check, so it is recorded even for that form; OnRightClickAfter
            // resets it, so it holds a value only between the two events.
            ContextMenuFormUniqueId = eventInfo.FormUID;
            if (eventInfo.FormUID.Equals("F_1"))
            {
                return;
            }
            // FormSettingsHolder is only updated for form UIDs starting with "DORBEFEN_"; other
            // forms leave its previous values in place.
            if (eventInfo.FormUID.StartsWith("DORBEFEN_"))
            {
                FormSettingsHolder.FormUniqueId = eventInfo.FormUID;
                FormSettingsHolder.ItemUniqueId = eventInfo.ItemUID;
                FormSettingsHolder.IsContextMenuInitialized = true;
            }

            Form currentForm = eventInfo.CurrentForm;
            HelpConfigHandler.FormType = eventInfo.FormTypeEx;
            HelpConfigHandler.ItemUniqueId = eventInfo.ItemUID;
            if (eventInfo.FormTypeEx == "150" && (currentForm.Mode == BoFormMode.fm_OK_MODE || currentForm.Mode == BoFormMode.fm_UPDATE_MODE))
            {
                menus = currentForm.Menu;
                // Checking Exists first means RemoveEx is only called when the entry is present.
                if (menus.Exists("5939"))
                {
                    menus.RemoveEx("5939");
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            ContextMenuFormUniqueId = string.Empty;
            // Runs before the try block, so a failure here is not swallowed.
            MatrixContextMenuManager.DisposeContextMenu(eventInfo);

            try
            {
                // A right-click outside any item has an empty ItemUID and skips the disabling
                // step.
                if (!string.IsNullOrEmpty(eventInfo.ItemUID))
                {
                    Form form = eventInfo.CurrentForm;
                    Item item = form.Items.Item(eventInfo.ItemUID);
                    // Only the DORBEFEN_OBOMCode and DORBEFEN_ManufacOrd form types qualify, and
                    // only when the clicked item is a matrix.
                    if (formTypeEx.StartsWith("DORBEFEN")
                        && (formTypeEx.Equals("DORBEFEN_OBOMCode") || formTypeEx.Equals("DORBEFEN_ManufacOrd"))
                        && item.Type == BoFormItemTypes.it_MATRIX)
                    {
                        for (int i = 0; i < form.Menu.Count; i++)
                        {
                            MenuItem menuItem = form.Menu.Item(i);
                            // Only "add" and "del" entries are disabled; all others stay as they are.
                            bool enabled = menuItem.UID.StartsWith("add") || menuItem.UID.StartsWith("del");
                            if (enabled)
                            {
                                menuItem.Enabled = false;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
