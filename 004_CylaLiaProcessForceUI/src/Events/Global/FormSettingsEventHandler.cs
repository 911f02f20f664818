/*
 * Intercepts the form-settings menu click before the standard handling runs. When the current
 * form's ID starts with DORBEFEN_ and its current pane holds more than one matrix, it cancels the
 * click and opens the "MtxCfgSelect" form instead. It records the source form's ID in the shared
 * static MatrixConfigurationSelectorForm.SourceForm. With one matrix or none, the click proceeds
 * normally. A failure shows a translated status-bar message and is registered.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.BindingExtractor;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.MatrixConfigurationSelector;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    internal class FormSettingsEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Menu 5890 is form settings. It acts only on add-on forms prefixed DORBEFEN_, and the
            // holder and source-form flags keep a repeated or chooser-started click from being
            // intercepted again.
            if (menuEvent.MenuUID == "5890" && // FormSettings
                !FormSettingsHolder.IsContextMenuInitialized && // We avoid initializing twice when the same context menu is clicked
                menuEvent.CurrentForm != null &&
                !MatrixConfigurationSelectorForm.SourceForm.IsFormSettingsButtonClicked &&
                menuEvent.CurrentForm.UniqueID.StartsWith("DORBEFEN_"))
            {
                // The ID is stored before the try, so it stays set even if the lookup or dispatch
                // fails. The lookup on the next line reads it back.
                MatrixConfigurationSelectorForm.SourceForm.FormUniqueId = menuEvent.CurrentForm.UniqueID;
                try
                {
                    var form = ConnectionHolder.Application.Forms.Item(MatrixConfigurationSelectorForm.SourceForm.FormUniqueId);

                    // The count is taken per form type and current pane level, so the same form
                    // can be intercepted on one pane and not on another.
                    if (FormBindingsExtractor.GetMatrixCount(form.TypeEx, form.PaneLevel) > 1)
                    {
                        // Bubbling is turned off before dispatching, so the standard settings
                        // dialog does not open alongside the selector.
                        SetBubbleEvent(false);
                        FormDispatcher.Dispatch("MtxCfgSelect").LoadForm(null);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (System.Exception tc)
                {
                    // The exception text is passed as the message parameter. The bubble flag is
                    // not set on this path.
                    StatusBarTools.DisplayMessage("DORBEFEN_FormSettings_FormInitException", new object[] { tc.Message });
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError("Matrix Configuration Selector form could not be dispatched.", true, tc);
                }
            }

        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
