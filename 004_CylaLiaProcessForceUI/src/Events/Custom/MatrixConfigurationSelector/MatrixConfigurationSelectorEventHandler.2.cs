/*
 * Handles presses on the matrix configuration selector before they are processed, and passes the
 * chosen matrix to the form the selector was opened from. A static
 * MatrixConfigurationSelectorForm.SourceForm holds that form's unique id and an
 * IsFormSettingsButtonClicked flag, and both are shared with the selector form's code. Pressing
 * item 1 copies the matrix UID from the MtxUIdUds user data source into the source form's
 * Settings, enables them, and activates menu 5890 with the flag raised. Pressing item 2 only
 * clears the shared state. Each path that leaves the selector resets the flag and the id, so a
 * later press never acts on a stale source form.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.System;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.MatrixConfigurationSelector;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MatrixConfigurationSelector
{
    [EnableEvent("DORBEFEN_MtxCfgSelect")]
    public class MatrixConfigurationSelectorEventHandler : ApplicationItemEvent
    {
        #region Constructors

        public MatrixConfigurationSelectorEventHandler() : base()
        {
        }

        #endregion Constructors

        #region Methods

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // An empty id means no source form is recorded; the else branch below handles that
                // case.
                if (!string.IsNullOrEmpty(MatrixConfigurationSelectorForm.SourceForm.FormUniqueId))
                {
                    // Stays true unless the grid check fails, and the finally block reads it to
                    // decide whether to keep the stored source form id.
                    var gridChosen = true;
                    try
                    {
                        var selectorForm = itemEvent.CurrentForm;

                        if (string.IsNullOrEmpty(selectorForm.DataSources.UserDataSources.Item("MtxUIdUds").ValueEx))
                        {
                            gridChosen = false;
                            // Cancels further processing of the press, which leaves the selector
                            // open so a grid can still be chosen.
                            base.SetBubbleEvent(false);
                            return;
                        }

                        // The selector is hidden only after the grid check, so it stays visible
                        // when no grid is chosen and the event is cancelled.
                        selectorForm.Visible = false;

                        var sourceForm = ConnectionHolder.Application.Forms.Item(MatrixConfigurationSelectorForm.SourceForm.FormUniqueId);
                        if (sourceForm != null)
                        {
                            sourceForm.Select();

                            var formSettings = sourceForm.Settings;

                            formSettings.MatrixUID = selectorForm.DataSources.UserDataSources.Item("MtxUIdUds").ValueEx;
                            formSettings.Enabled = true;

                            // The flag is raised just before the menu is activated and is cleared
                            // again in finally, so it is true only while that activation runs.
                            MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked = true;
                            ConnectionHolder.Application.Menus.Item("5890").Activate();
                        }
                        else
                        {
                            // If no open form matches the stored id, the user is told that the
                            // source form is closed.
                            StatusBarTools.DisplayMessage("DORBEFEN_FormSettings_SourceFormIsClosedError");
                        }
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_MatrixConfigurationSelector_FormSettingsInitializationException", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError("Form Settings form could not be initialized.", true, ex);
                    }
                    finally
                    {
                        // Runs on every path after an id was found; the source form is kept only when
                        // no grid was chosen, so a later press never reuses a stale source form.
                        MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked = false;
                        if (gridChosen)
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
            else if (itemEvent.ItemUID == "2")
            {
                // Item 2 forgets the source form without touching it.
                MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked = false;
                MatrixConfigurationSelectorForm.SourceForm.FormUniqueId = "";
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MtxCfgSelect";
        }

        #endregion Methods
    }
}
