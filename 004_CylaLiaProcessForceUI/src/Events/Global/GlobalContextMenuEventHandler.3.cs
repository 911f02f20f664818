/*
 * Intercepts context-menu clicks before and after the SAP Business One client acts on them. For
 * menu 1283 it records the current 711 or 811 form in FormDataHolder, asks a translated yes/no
 * question and cancels the click on No. For menu 5890 it reads the form and matrix uids that
 * ProcessForceContextMenuInitializer stored on right-click and points that form's settings at the
 * matrix. After menus 1282 and 1281 it moves focus to the item set in
 * AbstractFormInitializer.VisualBehaviour for the form type. The static holders filled by the
 * right-click handler are reset here whatever the outcome, so each right-click's data serves one
 * click at most.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    internal class GlobalContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID.Equals("1283"))
            {
                var currentFormTypeEx = menuEvent.CurrentForm.TypeEx;
                if (currentFormTypeEx.Equals("711") || currentFormTypeEx.Equals("811"))
                {
                    // Three entries are stored with the form type as key: the form type, the menu
                    // uid and the form object itself. Only form types 711 and 811 are recorded.
                    FormDataHolder.SetResource(currentFormTypeEx, "FormTypeEx", currentFormTypeEx);
                    FormDataHolder.SetResource(currentFormTypeEx, "MenuClicked", menuEvent.MenuUID);
                    FormDataHolder.SetResource(currentFormTypeEx, "Form", menuEvent.CurrentForm);
                }

                // Forms of type DORBEFEN_Forecast get their own question, and every other form
                // gets the generic delete confirmation.
                var question =
                    menuEvent.FormTypeEx == "DORBEFEN_Forecast"
                    ? Translation.GetTranslatedMessage("DORBEFEN_ForecastDoYouWantToDelete")
                    : Translation.GetTranslatedMessage("DORBEFEN_DeleteObjectConfirmation");

                var answerYes = Translation.GetTranslatedMessage("DORBEFEN_ButtonYesCaption");
                var answerNo = Translation.GetTranslatedMessage("DORBEFEN_ButtonNoCaption");

                // The modal box returns the 1-based index of the pressed button, so 1 means the
                // yes caption and 2 means the no caption. The click waits here until the user
                // answers.
                int result = ConnectionHolder.Application.MessageBox(question, 0, answerYes, answerNo, "");

                try
                {
                    // A result of 1 reselects the stored form and lets the click continue. A
                    // result of 2 cancels the click through SetBubbleEvent(false). Any other value
                    // falls through and the click proceeds.
                    if (result == 1)
                    {
                        // The uid is the one ProcessForceContextMenuInitializer saved on
                        // right-click. If it is empty, this step is skipped.
                        if (!string.IsNullOrEmpty(ProcessForceContextMenuInitializer.ContextMenuFormUniqueId))
                        {
                            Form currenForm = ConnectionHolder.Application.Forms.Item(ProcessForceContextMenuInitializer.ContextMenuFormUniqueId);
                            if (currenForm != null)
                            {
                                currenForm.Select();
                            }
                        }
                    }
                    else if (result == 2) SetBubbleEvent(false);
                }
                finally
                {
                    // The uid is cleared in finally, so even a failed Forms.Item lookup leaves no
                    // stale uid for the next 1283 click.
                    ProcessForceContextMenuInitializer.ContextMenuFormUniqueId = string.Empty;
                }
            }
            else if (menuEvent.MenuUID == "5890" && FormSettingsHolder.IsContextMenuInitialized)
            {
                // Both uids are filled by the right-click handler only for forms whose uid starts
                // with "DORBEFEN_"; otherwise the settings window gets no matrix assigned.
                if (!string.IsNullOrEmpty(FormSettingsHolder.FormUniqueId) && !string.IsNullOrEmpty(FormSettingsHolder.ItemUniqueId))
                {
                    // Errors from the lookup or from the settings writes are swallowed, and the
                    // settings window then opens without a preset matrix.
                    try
                    {
                        var form = ConnectionHolder.Application.Forms.Item(FormSettingsHolder.FormUniqueId);
                        if (form != null)
                        {
                            FormSettings settings = form.Settings;
                            settings.MatrixUID = FormSettingsHolder.ItemUniqueId;
                            settings.Enabled = true;
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                // These are reset whether or not the matrix was assigned, so the uids and flag
                // from one right-click can't carry over into a later 5890 click.
                FormSettingsHolder.FormUniqueId = "";
                FormSettingsHolder.ItemUniqueId = "";
                FormSettingsHolder.IsContextMenuInitialized = false;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
           
            // After menu 1282, the form's configured add-mode item receives focus. Forms without a
            // VisualBehaviour entry are left alone, and any failure to set the active item is
            // ignored.
            if (menuEvent.MenuUID == "1282")
            {
                var formAfter = menuEvent.CurrentForm;
                if (CylaLia.Core.UI.Forms.AbstractFormInitializer.VisualBehaviour.ContainsKey(formAfter.TypeEx))
                {
                    try
                    {
                        CylaLia.Core.UI.Forms.AbstractFormInitializer.FormModeVisualChange formModeVisualChange = CylaLia.Core.UI.Forms.AbstractFormInitializer.VisualBehaviour[formAfter.TypeEx];
                        formAfter.ActiveItem = formModeVisualChange.GoToAddModeItemUID;
                    }
                    catch
                    { }
                }
            }
            // After menu 1281, the configured find-mode item gets focus the same way.
            if (menuEvent.MenuUID == "1281")
            {
                var formBefore = menuEvent.CurrentForm;
                if (CylaLia.Core.UI.Forms.AbstractFormInitializer.VisualBehaviour.ContainsKey(formBefore.TypeEx))
                {
                    try
                    {
                        CylaLia.Core.UI.Forms.AbstractFormInitializer.FormModeVisualChange formModeVisualChange = CylaLia.Core.UI.Forms.AbstractFormInitializer.VisualBehaviour[formBefore.TypeEx];
                        formBefore.ActiveItem = formModeVisualChange.GoToFindModeItemUID;
                    }
                    catch
                    { }
                }
                // Forms whose TypeEx starts with CT_ are unfrozen. Any error is rethrown with the
                // same message and the original as its inner exception.
                try
                {
                    if (formBefore.TypeEx.StartsWith("CT_"))
                    {
                        formBefore.Freeze(false);
                    }
                }
                catch (System.Exception ex)
                {
                    throw new System.Exception(ex.Message, ex);
                }
                finally
                {
                    // The form's COM reference is released in finally, so formBefore must not be
                    // used after this block.
                    Memory.ReleaseComObject(formBefore);
                }
            }
        }

        /// <summary>
        /// Walks _form's user data sources with the COM enumerator and sets each value to an empty
        /// string. _form is unfrozen in finally even if a write throws.
        /// </summary>
        private void ClearFormUserDefinedSources()
        {
            System.Collections.IEnumerator userEnum = _form.DataSources.UserDataSources.GetEnumerator();
            try
            {
                while (userEnum.MoveNext())
                {
                    ((UserDataSource)userEnum.Current).Value = string.Empty;
                }
            }
            finally
            {
                _form.Freeze(false);
            }
        }
    }
}
