/*
 * Reacts to context-menu clicks anywhere in the application, both before and after the menu action
 * runs. Before menu 1283 runs, it stores data for forms of type 711 or 811 in FormDataHolder, asks
 * the user to confirm, and then either selects the form recorded by
 * ProcessForceContextMenuInitializer or cancels the event. Before menu 5890 runs, it enables the
 * settings of the form and item recorded in FormSettingsHolder, then clears that record. After
 * menu 1282 or 1281 runs, it moves focus to the item that VisualBehaviour lists for the form type.
 * The shared state in those holders must be set before the click arrives and is reset here.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Global;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [CylaLia.Core.UI.Attributes.EnableEvent]
    internal class GlobalContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID.Equals("1283"))
                {
                    var formTypeEx = menuEvent.CurrentForm.TypeEx;

                    if (formTypeEx.Equals("711") || formTypeEx.Equals("811"))
                    {
                        // The three values are stored under the form type as key, not under the
                        // form instance.
                        FormDataHolder.SetResource(formTypeEx, "FormTypeEx", formTypeEx);
                        FormDataHolder.SetResource(formTypeEx, "MenuClicked", menuEvent.MenuUID);
                        FormDataHolder.SetResource(formTypeEx, "Form", menuEvent.CurrentForm);
                    }

                    // The DORBEFEN_Forecast form type gets its own question text, and every other
                    // form gets the generic confirmation.
                    var messageFirstLine = menuEvent.FormTypeEx == "DORBEFEN_Forecast" ? Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ForecastDoYouWantToDelete") : Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DeleteObjectConfirmation");
                    var messageYesButton = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ButtonYesCaption");
                    var messageNoButton = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ButtonNoCaption");
                    int result = 0;
                    // The result is the number of the pressed button, in caption order, so 1 means
                    // the yes caption and 2 means the no caption.
                    result = ConnectionHolder.Application.MessageBox(messageFirstLine, 0, messageYesButton, messageNoButton);


                    try
                    {
                        if (result == 1) //Yes button
                        {
                            // On yes the event keeps bubbling, but first the form recorded when
                            // the context menu opened is selected, if its id is set and the form
                            // is found.
                            if (!string.IsNullOrEmpty(ProcessForceContextMenuInitializer.ContextMenuFormUniqueId))
                            {
                                var form = ConnectionHolder.Application.Forms.Item(ProcessForceContextMenuInitializer.ContextMenuFormUniqueId);
                                if (form != null)
                                {
                                    form.Select();
                                }
                            }
                        }
                        else if (result == 2) //No button
                        {
                            // Turning bubbling off stops the menu action from running.
                            SetBubbleEvent(false);
                        }
                    }
                    finally
                    {
                        // The id is cleared in finally, so a stale form id never carries over to
                        // the next click, even if the lookup or the selection throws.
                        ProcessForceContextMenuInitializer.ContextMenuFormUniqueId = string.Empty;
                    }
                }

                // This branch runs only after FormSettingsHolder has been marked as initialized;
                // otherwise the click passes through untouched.
                if (menuEvent.MenuUID == "5890" && FormSettingsHolder.IsContextMenuInitialized)
                {
                    if (!string.IsNullOrEmpty(FormSettingsHolder.FormUniqueId) && !string.IsNullOrEmpty(FormSettingsHolder.ItemUniqueId))
                    {
                        try
                        {
                            var form = ConnectionHolder.Application.Forms.Item(FormSettingsHolder.FormUniqueId);
                            if (form != null)
                            {
                                var frmSettings = form.Settings;
                                // The settings are pointed at the recorded item and then enabled;
                                // any failure here is swallowed.
                                frmSettings.MatrixUID = FormSettingsHolder.ItemUniqueId;
                                frmSettings.Enabled = true;
                            }
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }

                    // The record is reset whether or not the form was found or the settings call
                    // succeeded, so every later 5890 click needs a fresh setup.
                    FormSettingsHolder.FormUniqueId = "";
                    FormSettingsHolder.ItemUniqueId = "";
                    FormSettingsHolder.IsContextMenuInitialized = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1282")
                {
                    var form = menuEvent.CurrentForm;
                    // Form types with no registered behaviour keep their default focus, and errors
                    // while setting the item are swallowed.
                    if (CylaLia.Core.UI.Forms.AbstractFormInitializer.VisualBehaviour.ContainsKey(form.TypeEx))
                    {
                        try
                        {
                            var behaviour = CylaLia.Core.UI.Forms.AbstractFormInitializer.VisualBehaviour[form.TypeEx];
                            form.ActiveItem = behaviour.GoToAddModeItemUID;
                        }
                        catch
                        {
                        }
                    }
                }
                if (menuEvent.MenuUID == "1281")
                {
                    var form = menuEvent.CurrentForm;
                    if (CylaLia.Core.UI.Forms.AbstractFormInitializer.VisualBehaviour.ContainsKey(form.TypeEx))
                    {
                        try
                        {
                            var behaviour = CylaLia.Core.UI.Forms.AbstractFormInitializer.VisualBehaviour[form.TypeEx];
                            form.ActiveItem = behaviour.GoToFindModeItemUID;
                        }
                        catch
                        {
                        }
                    }

                    try
                    {
                        // After this menu, forms whose type begins with CT_ are unfrozen, and any
                        // failure is rethrown wrapped with the same message.
                        if (form.TypeEx.StartsWith("CT_"))
                        {
                            form.Freeze(false);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new Exception(e.Message, e);
                    }
                    finally
                    {
                        // The form reference is released in finally, so it is released on every
                        // path through the 1281 branch.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Blanks the value of every user data source on _form, and unfreezes the form in finally
        /// so that it ends up unfrozen even if a reset throws.
        /// </summary>
        private void ClearFormUserDefinedSources()
        {
            var enumerator = this._form.DataSources.UserDataSources.GetEnumerator();

            try
            {
                while (enumerator.MoveNext())
                {
                    (enumerator.Current as SAPbouiCOM.UserDataSource).Value = string.Empty;
                }
            }
            finally
            {
                this._form.Freeze(false);
            }
        }
    }
}
