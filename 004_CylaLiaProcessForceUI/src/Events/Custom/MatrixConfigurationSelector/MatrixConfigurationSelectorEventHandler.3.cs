/*
 * Completes the matrix configuration popup. Its OK press writes the chosen matrix UID into the
 * Form Settings of the form that opened the popup, and its cancel press drops the link to that
 * form. The link is kept in MatrixConfigurationSelectorForm.SourceForm, shared state that holds
 * the source form's unique ID and a flag. Both are reset after every OK or cancel press, whether
 * or not the press succeeded. The source form is looked up again by its ID on each press.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.MatrixConfigurationSelector;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.MatrixConfigurationSelector
{
    [EnableEvent("DORBEFEN_MtxCfgSelect")]
    public class MatrixConfigurationSelectorEventHandler : ApplicationItemEvent
    {
        #region OnItemPressed

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // An empty source ID means no form is linked, so the else branch resets the shared
                // state and reports the source form as closed.
                if (!string.IsNullOrEmpty(MatrixConfigurationSelectorForm.SourceForm.FormUniqueId))
                {
                    // With no matrix UID chosen the press is cancelled; the popup stays visible
                    // and keeps its source form for the next press.
                    if (string.IsNullOrEmpty(itemEvent.CurrentForm.DataSources.UserDataSources.Item("MtxUIdUds").ValueEx))
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    try
                    {
                        IForm popupForm = itemEvent.CurrentForm;
                        // The popup is hidden before the source form is touched, and it stays
                        // hidden if a later step throws.
                        popupForm.Visible = false;

                        {
                            Form sourceForm = ConnectionHolder.Application.Forms.Item(MatrixConfigurationSelectorForm
                                                                                          .SourceForm.FormUniqueId);
                            if (sourceForm != null)
                            {
                                sourceForm.Select();

                                IFormSettings settings = sourceForm.Settings;
                                // Copies the matrix UID from the popup's user data source into the
                                // source form's settings. The empty case was already cancelled
                                // above.
                                settings.MatrixUID = popupForm.DataSources.UserDataSources.Item("MtxUIdUds").ValueEx;
                                settings.Enabled = true;
                                // The flag is raised just before the menu is activated and is
                                // cleared in the finally block. It therefore reads true only while
                                // Activate runs.
                                MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked = true;
                                ConnectionHolder.Application.Menus.Item("5890").Activate();
                            }
                            else
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_FormSettings_SourceFormIsClosedError");
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // The error is shown on the status bar and registered with its exception,
                        // but the press itself is not cancelled here.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_MatrixConfigurationSelector_FormSettingsInitializationException",
                                                          exception.Message);
                        ExceptionHandler.RegisterError("Form Settings form could not be initialized.", true,
                                                       exception);
                    }
                    finally
                    {
                        MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked = false;
                        MatrixConfigurationSelectorForm.SourceForm.FormUniqueId = "";
                    }
                }
                else
                {
                    MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked = false;
                    MatrixConfigurationSelectorForm.SourceForm.FormUniqueId = "";
                    StatusBarTools.DisplayMessage("DORBEFEN_FormSettings_SourceFormIsClosedError");
                }
            }

            if (itemEvent.ItemUID == "2")
            {
                // Cancel clears the link without changing the source form's settings.
                MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked = false;
                MatrixConfigurationSelectorForm.SourceForm.FormUniqueId = "";
            }
        }
        #endregion

        #region HandleEvent

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to the popup's form type, using ordinal and case-sensitive
            // equality.
            return itemEvent.FormTypeEx == "DORBEFEN_MtxCfgSelect";
        }

        #endregion
    }
}
