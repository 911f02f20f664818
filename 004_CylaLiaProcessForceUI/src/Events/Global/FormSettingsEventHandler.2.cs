/*
 * Intercepts menu "5890" before it runs on forms whose unique ID starts with DORBEFEN_. If the
 * form's current pane has more than one matrix, default handling is cancelled and the
 * "MtxCfgSelect" selector form opens instead; otherwise the menu proceeds normally. The source
 * form's ID is written to shared state on MatrixConfigurationSelectorForm.SourceForm, where the
 * selector form can read it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.BindingExtractor;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.MatrixConfigurationSelector;
using System;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    internal class FormSettingsEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The handler is skipped once the context menu is initialized, when there is no
            // current form, or while the form settings button flag is set.
            if (menuEvent.MenuUID == "5890" && !FormSettingsHolder.IsContextMenuInitialized && menuEvent.CurrentForm != null && !MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked)
            {
                if (menuEvent.CurrentForm.UniqueID.StartsWith("DORBEFEN_"))
                {
                    // The ID is stored before the try, so it stays set even if the form lookup
                    // below throws.
                    MatrixConfigurationSelectorForm.SourceForm.FormUniqueId = menuEvent.CurrentForm.UniqueID;
                    try
                    {
                        var form = ConnectionHolder.Application.Forms.Item(MatrixConfigurationSelectorForm.SourceForm.FormUniqueId);

                        // For example, two matrices on the current pane open the selector, while
                        // one lets the standard menu run.
                        var matrixCountReachedNecessaryAmount = FormBindingsExtractor.GetMatrixCount(form.TypeEx, form.PaneLevel) > 1;
                        if (matrixCountReachedNecessaryAmount)
                        {
                            SetBubbleEvent(false);
                            Core.UI.Forms.FormDispatcher.Dispatch("MtxCfgSelect").LoadForm();
                        }
                        else
                        {
                            SetBubbleEvent(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // On failure, the bubble state is left as it was, the exception text is
                        // shown on the status bar, and the error is registered.
                        Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_FormSettings_FormInitException", new object[] { ex.Message });
                        Core.Exceptions.ExceptionHandler.RegisterError("Matrix Configuration Selector form could not be dispatched.", true, ex);
                    }
                }
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
