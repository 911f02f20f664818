/*
 * Reacts to events of the print parameters form: after the form loads, it looks up the live form
 * object and turns off its accept button, while the unload, activate, deactivate and close hooks
 * do nothing.
 */
using CylaLia.Core.Events;
using CylaLia.Core.UI.Common.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.PrintParameters;
using CylaLia.ProcessForce.Services.Integration.PrintParameters;
using PostSharp.Patterns.Diagnostics;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The attribute ties this handler to the print parameters form id.
    /// </summary>
    [ApplicationItemEventSettings(FormId = Forms.Core.General.PrintParameters)]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is found by the event's form UID and then read as a multiline-view form,
            // which exposes the accept button setting.
            var form = CylaLia.Core.DI.Forms.UIForms.GetUIItemByUID(itemEvent.FormUID);
            var uiFormForMultilineView = form as UIFormForMultilineView;

            uiFormForMultilineView.AcceptButtonEnable = false;

        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }



    }
}
