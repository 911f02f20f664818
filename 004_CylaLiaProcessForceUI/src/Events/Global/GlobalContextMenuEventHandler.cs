/*
 * Handles application-wide menu clicks on SAP Business One forms. Before menu 1283 runs, it asks
 * the user to confirm with a translated Yes/No box, cancelling the event on No. For form types 711
 * and 811 it also records the form in FormDataHolder. Before menu 5890 runs, and only after
 * FormSettingsHolder has flagged a context menu, it points the form's settings at the recorded
 * matrix and then clears that state. After menus 1282 and 1281 it moves focus to the item
 * configured for the form type in AbstractFormInitializer.VisualBehaviour, and menu 1281 also
 * unfreezes forms whose type starts with "CT_".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
namespace CylaLia.ProcessForce.UI.Events.Global
{
    [CylaLia.Core.UI.Attributes.EnableEvent]

    class GlobalContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// BubbleEvent is passed by value, so cancelling the menu action goes through
        /// SetBubbleEvent rather than assigning the parameter.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID.Equals("1283"))
                {
                    var formTypeEx = menuEvent.CurrentForm.TypeEx;
                    // Values are stored under the form type as the key, so a later click on a form
                    // of the same type overwrites them; other form types still get the
                    // confirmation but store nothing.
                    if (formTypeEx.Equals("711") || formTypeEx.Equals("811"))
                    {
                        FormDataHolder.SetResource(formTypeEx, "FormTypeEx", formTypeEx);
                        FormDataHolder.SetResource(formTypeEx, "MenuClicked", menuEvent.MenuUID);
                        FormDataHolder.SetResource(formTypeEx, "Form", menuEvent.CurrentForm);
                    }

                    // Only forms whose FormTypeEx is "DORBEFEN_Forecast" get the forecast-specific
                    // wording; every other form gets the generic confirmation text.
                    var content = menuEvent.FormTypeEx == "DORBEFEN_Forecast" ? CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ForecastDoYouWantToDelete") : CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DeleteObjectConfirmation");
                    var yesTranslation = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ButtonYesCaption");
                    var noTranslation = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ButtonNoCaption");

                    // MessageBox returns the 1-based index of the pressed button, so 1 is the Yes
                    // caption and 2 the No caption; the empty third caption leaves two buttons.
                    int messageResult = ConnectionHolder.Application.MessageBox(content, 0, yesTranslation, noTranslation, string.Empty);

                    try
                    {
                        // Any result other than 1 or 2 falls through without cancelling, so the
                        // menu action continues.
                        switch (messageResult)
                        {
                            case 1:
                                // On Yes, the form recorded by ProcessForceContextMenuInitializer
                                // is brought forward and the event is not cancelled.
                                if (!string.IsNullOrEmpty(ProcessForceContextMenuInitializer.ContextMenuFormUniqueId))
                                {
                                    Form form = ConnectionHolder.Application.Forms.Item(ProcessForceContextMenuInitializer.ContextMenuFormUniqueId);
                                    if (form != null)
                                    {
                                        form.Select();
                                    }
                                }
                                break;

                            case 2:
                                SetBubbleEvent(false);
                                break;
                        }
                    }
                    finally
                    {
                        // Clearing in finally keeps the recorded id from being reused on the next
                        // click, even when Forms.Item throws.
                        ProcessForceContextMenuInitializer.ContextMenuFormUniqueId = string.Empty;
                    }
                }

                // This check is independent of the 1283 block and acts only when
                // FormSettingsHolder marked a context menu as initialized.
                if (menuEvent.MenuUID == "5890" && FormSettingsHolder.IsContextMenuInitialized)
                {
                    if (!string.IsNullOrEmpty(FormSettingsHolder.FormUniqueId) && !string.IsNullOrEmpty(FormSettingsHolder.ItemUniqueId))
                    {
                        // Failures are swallowed here so the holder reset below always runs.
                        try
                        {
                            Form form = ConnectionHolder.Application.Forms.Item(FormSettingsHolder.FormUniqueId);
                            if (form != null)
                            {
                                FormSettings settings = form.Settings;
                                settings.MatrixUID = FormSettingsHolder.ItemUniqueId;
                                settings.Enabled = true;
                            }
                        }
                        catch (System.Exception) { }
                    }

                    // Resetting all three values means the settings redirect applies once per
                    // context-menu initialization, even if either id was empty.
                    FormSettingsHolder.FormUniqueId       = "";
                    FormSettingsHolder.ItemUniqueId       = "";
                    FormSettingsHolder.IsContextMenuInitialized = false;
                }
            }
            catch (System.Exception) { throw; }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1282")
                {
                    Form form = menuEvent.CurrentForm;
                    // Only form types registered in VisualBehaviour get a focus change, and any
                    // failure setting ActiveItem is ignored.
                    if (AbstractFormInitializer.VisualBehaviour.ContainsKey(form.TypeEx))
                    {
                        try
                        {
                            AbstractFormInitializer.FormModeVisualChange refFormModeVisualChange = AbstractFormInitializer.VisualBehaviour[form.TypeEx];
                            form.ActiveItem = refFormModeVisualChange.GoToAddModeItemUID;
                        }
                        catch { }
                    }
                }

                if (menuEvent.MenuUID == "1281")
                {
                    Form form = menuEvent.CurrentForm;
                    if (AbstractFormInitializer.VisualBehaviour.ContainsKey(form.TypeEx))
                    {
                        try
                        {
                            AbstractFormInitializer.FormModeVisualChange refFormModeVisualChange1 = AbstractFormInitializer.VisualBehaviour[form.TypeEx];
                            form.ActiveItem = refFormModeVisualChange1.GoToFindModeItemUID;
                        }
                        catch { }
                    }

                    try
                    {
                        // The rethrow keeps the original exception as the inner exception and
                        // reuses its message.
                        if (form.TypeEx.StartsWith("CT_"))
                            form.Freeze(false);
                    }
                    catch (System.Exception ex)
                    {
                        throw new System.Exception(ex.Message, ex);
                    }
                }
            }
            catch (System.Exception) { throw; }
        }
    }
}
