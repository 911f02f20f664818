/*
 * Handles the OK and Cancel presses on the DORBEFEN_MtxCfgSelect selector form, working with the
 * FormUniqueId and IsFormSettingsButtonClicked values held in
 * MatrixConfigurationSelectorForm.SourceForm. On OK, the grid id the user picked in MtxUIdUds is
 * written into the Settings of the recorded source form, settings are enabled, and menu 5890 is
 * activated while the flag is set. Every path resets that stored state afterwards, except an OK
 * press with no grid chosen, which keeps it so the user can pick a grid and press OK again.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.MatrixConfigurationSelector;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;

using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.MatrixConfigurationSelector
{
    [EnableEvent("DORBEFEN_MtxCfgSelect")]
    public class MatrixConfigurationSelectorEventHandler : ApplicationItemEvent
    {

        public MatrixConfigurationSelectorEventHandler()
        {

        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")//Ok button
            {
                // An empty id means no source form is recorded, so the state is reset and the
                // closed-source-form message is shown instead.
                if (!string.IsNullOrEmpty(MatrixConfigurationSelectorForm.SourceForm.FormUniqueId))
                {
                    // With no grid id chosen, bubbling is stopped so the OK press does not go
                    // on to its default handling, and the selector stays open and visible.
                    if (string.IsNullOrEmpty(itemEvent.CurrentForm.DataSources.UserDataSources.Item("MtxUIdUds").ValueEx))
                    {
                        // This return comes before the try block, so the finally reset does not
                        // run and the recorded source form id survives for the next OK press.
                        this.SetBubbleEvent(false);
                        return;
                    }
                    try
                    {
                        var sourceForm = itemEvent.CurrentForm;
                        // The selector is hidden once a grid has been chosen.
                        sourceForm.Visible = false;

                        // The stored unique id is looked up among the application's open forms,
                        // and a null result goes to the closed-source-form message.
                        var formSettings = ConnectionHolder.Application.Forms.Item(MatrixConfigurationSelectorForm.SourceForm.FormUniqueId);
                        if (formSettings != null)
                        {
                            // The source form is selected before its settings are changed and
                            // before the menu is activated.
                            formSettings.Select();
                            var settings = formSettings.Settings;
                            settings.MatrixUID = sourceForm.DataSources.UserDataSources.Item("MtxUIdUds").ValueEx;
                            settings.Enabled = true;
                            // The flag is true only while Activate runs, because the finally block
                            // clears it as soon as the try block ends.
                            MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked = true;
                            ConnectionHolder.Application.Menus.Item("5890").Activate();
                        }
                        else
                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_FormSettings_SourceFormIsClosedError");
                    }
                    catch (Exception ex)
                    {
                        // A failure is both shown on the status bar and registered, and the
                        // finally block still clears the stored state.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_MatrixConfigurationSelector_FormSettingsInitializationException", ex.Message);
                        ExceptionHandler.RegisterError("Form Settings form could not be initialized.", true, ex);
                    }
                    finally
                    {
                        // Success, a missing form and an exception all end here, so each validated
                        // OK press uses up the stored source form id.
                        MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked = false;
                        MatrixConfigurationSelectorForm.SourceForm.FormUniqueId = string.Empty;
                    }
                }
                else
                {
                    MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked = false;
                    MatrixConfigurationSelectorForm.SourceForm.FormUniqueId = string.Empty;
                    StatusBarTools.DisplayMessage("DORBEFEN_FormSettings_SourceFormIsClosedError");
                }
            }
            else if (itemEvent.ItemUID == "2")//Cancel button
            {
                // Cancel clears the stored state without touching the source form.
                MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked = false;
                MatrixConfigurationSelectorForm.SourceForm.FormUniqueId = string.Empty;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MtxCfgSelect";
        }
    }
}
