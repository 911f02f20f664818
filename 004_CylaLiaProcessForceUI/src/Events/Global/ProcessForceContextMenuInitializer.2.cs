/*
 * Prepares context menus on right-click and records where the click happened, for the menu
 * handlers to use. In the before event it cancels the menu on DORBEFEN_BTPert forms and translates
 * menu caption words through the CFL translation table. It also stores the form uid in
 * ContextMenuFormUniqueId and, for DORBEFEN_ forms, the form and item uid in FormSettingsHolder,
 * which GlobalContextMenuEventHandler reads and resets. In the after event it disposes matrix
 * context menus and disables the add and del entries on bill-of-materials and manufacturing-order
 * matrices.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.HelpConfigHandler;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    internal class ProcessForceContextMenuInitializer : ApplicationRightClickEvent
    {

        public ProcessForceContextMenuInitializer()
        {
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Cancelling does not return, so the caption translation and the bookkeeping below
            // still run for this form.
            if (eventInfo.CurrentForm.TypeEx == "DORBEFEN_BTPert")
            {
                SetBubbleEvent(false);
            }

            try
            {
                var iterator = eventInfo.CurrentForm.Menu;
                if (iterator.Count > 0)
                {
                    foreach (MenuItem item in iterator)
                    {
                        // Each space-separated word is looked up as word_CFL. For example, the
                        // caption "List of Items" tries List_CFL, of_CFL and Items_CFL. Words
                        // starting with either translated CFL word are skipped.
                        var words = item.String.Split(' ');
                        if (words != null)
                        {
                            foreach (var word in words)
                            {
                                if (word.StartsWith(Translation.GetTranslatedMessage("DORBEFEN_CFL_1stWord"))
                                    || word.StartsWith(Translation.GetTranslatedMessage("DORBEFEN_CFL_2ndWord")))
                                    continue;
                                var translatedWord = Translation.GetTranslatedCFLMessage($"{word}_CFL");
                                // A result that is empty or starts with "Translation with id"
                                // counts as missing, and the word stays as it is. Replace swaps
                                // every occurrence of the word in the caption, including
                                // occurrences inside longer words.
                                if (!translatedWord.StartsWith("Translation with id") && !string.IsNullOrEmpty(translatedWord))
                                {
                                    item.String = item.String.Replace(word, translatedWord);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            // This is set even for F_1 forms, because it comes before the early return below. The
            // 1283 menu handler and OnRightClickAfter clear it.
            ContextMenuFormUniqueId = eventInfo.FormUID;

            if (eventInfo.FormUID.Equals("F_1"))
                return;

            if (eventInfo.FormUID.StartsWith("DORBEFEN_"))
            {
                FormSettingsHolder.FormUniqueId = eventInfo.FormUID;
                FormSettingsHolder.ItemUniqueId = eventInfo.ItemUID;
                FormSettingsHolder.IsContextMenuInitialized = true;
            }
            var formBefore = eventInfo.CurrentForm;
            // HelpConfigHandler keeps the form type and item of the latest right-click, and each
            // new right-click overwrites them.
            HelpConfigHandler.FormType = eventInfo.FormTypeEx;
            HelpConfigHandler.ItemUniqueId = eventInfo.ItemUID;
            // On form type 150 in OK or update mode, menu 5939 is removed from the form's context
            // menu if it exists. In other modes it stays.
            if (eventInfo.FormTypeEx == "150")
            {
                if (formBefore.Mode == BoFormMode.fm_OK_MODE || formBefore.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    var menus = formBefore.Menu;
                    if (menus.Exists("5939"))
                    {
                        menus.RemoveEx("5939");
                    }
                }
            }
        }

        /// <summary>
        /// Uid of the right-clicked form, shared with GlobalContextMenuEventHandler. An empty value
        /// makes that handler skip reselecting a form.
        /// </summary>
        internal static string ContextMenuFormUniqueId = string.Empty;

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            ContextMenuFormUniqueId = string.Empty;
            MatrixContextMenuManager.DisposeContextMenu(eventInfo);

            try
            {
                // Without an item uid, nothing more is done after the uid is cleared and the menu
                // is disposed.
                if (String.IsNullOrEmpty(eventInfo.ItemUID)) return;
                Form form = eventInfo.CurrentForm;
                var itm = form.Items.Item(eventInfo.ItemUID);

                if (formTypeEx.StartsWith("DORBEFEN"))
                {
                    // && binds tighter than ||, so the test reads (BOM form and matrix) or
                    // (manufacturing-order form and matrix). Other items on those forms leave the
                    // menu untouched.
                    if (formTypeEx.Equals("DORBEFEN_OBOMCode") && itm.Type.Equals(BoFormItemTypes.it_MATRIX)
                             || formTypeEx.Equals("DORBEFEN_ManufacOrd") && itm.Type.Equals(BoFormItemTypes.it_MATRIX))
                    {
                        for (int i = 0; i < form.Menu.Count; i++)
                        {
                            var menuItem = form.Menu.Item(i);
                            // Items whose uid starts with add or del are disabled; other items
                            // keep their current state.
                            if (menuItem.UID.StartsWith("add") || menuItem.UID.StartsWith("del"))
                            {//disable menu item
                                menuItem.Enabled = false;
                            }
                        }
                    }
                }
            }
            catch { }
        }
    }
}
