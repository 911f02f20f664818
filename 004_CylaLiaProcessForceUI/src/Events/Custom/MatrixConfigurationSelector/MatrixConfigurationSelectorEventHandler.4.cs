/*
 * Handles the matrix configuration selector dialog, which passes a chosen matrix UID back to the
 * form recorded in MatrixConfigurationSelectorForm.SourceForm. On OK with a source form and a
 * chosen matrix, the dialog hides, the source form gets focus, its settings are pointed at that
 * matrix, and menu 5890 is activated while IsFormSettingsButtonClicked is true. Cancel, and every
 * OK path that passes the empty-selection check, resets the shared source-form state, so the next
 * use must record a source form again.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.MatrixConfigurationSelector
{
    using System;

    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;

    using CylaLia.ProcessForce.UI.Forms.Custom.MatrixConfigurationSelector;

    [EnableEvent("DORBEFEN_MtxCfgSelect")]
    public class MatrixConfigurationSelectorEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // OK button
            if (itemEvent.ItemUID == "1")
            {
                // An empty source form UID goes to the else branch, which resets the shared state
                // and reports the source form as closed.
                if (!String.IsNullOrEmpty(MatrixConfigurationSelectorForm.SourceForm.FormUniqueId))
                {
                    // "Ok" button must not proceed when no configuration is chosen; the dialog
                    // stays visible and keeps its source form.
                    if (String.IsNullOrEmpty(itemEvent.CurrentForm.DataSources.UserDataSources.Item("MtxUIdUds").ValueEx))
                    {
                        this.SetBubbleEvent(false);
                        return;
                    }
                    try
                    {
                        SAPbouiCOM.Form myForm = itemEvent.CurrentForm;
                        // The dialog is hidden before the source form is selected, so focus moves
                        // to the source form.
                        myForm.Visible = false;

                        // If this lookup throws, the catch below shows the failure and registers
                        // the error.
                        var sourceForm = ConnectionHolder.Application.Forms.Item(MatrixConfigurationSelectorForm.SourceForm.FormUniqueId);
                        if (sourceForm != null)
                        {
                            sourceForm.Select();

                            SAPbouiCOM.FormSettings formSettings = sourceForm.Settings;
                            formSettings.MatrixUID = myForm.DataSources.UserDataSources.Item("MtxUIdUds").ValueEx;
                            formSettings.Enabled = true;

                            // The flag is true only while the menu is activated here, since
                            // finally clears it on every path through this try.
                            MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked = true;
                            ConnectionHolder.Application.Menus.Item("5890").Activate();
                        }
                        else
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_FormSettings_SourceFormIsClosedError");
                        }
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_MatrixConfigurationSelector_FormSettingsInitializationException", ex.Message);
                        // RegisterError records the exception in addition to the status bar
                        // message shown above.
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError("Form Settings form could not be initialized.", true, ex);
                    }
                    finally
                    {
                        // Clearing here even after success means the dialog keeps no link to the
                        // source form once OK has been handled.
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
            else
                // Cancel button
                if (itemEvent.ItemUID == "2")
                {
                    // Cancel resets the shared state in the same way but leaves the source form's
                    // settings unchanged.
                    MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked = false;
                    MatrixConfigurationSelectorForm.SourceForm.FormUniqueId = "";
                }
        }

        /// <summary>
        /// Limits this handler to forms of type DORBEFEN_MtxCfgSelect.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MtxCfgSelect";
        }
    }
}
