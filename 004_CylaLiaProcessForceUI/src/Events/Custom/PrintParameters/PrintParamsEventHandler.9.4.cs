/*
 * Routes after-events raised for print parameters forms either to the form instance found by its
 * UID or, for print data, to a new wizard task. Key-down is the exception: it keeps a flag on the
 * handler and answers key presses by sending TAB.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.API;
using CylaLia.ProcessForce.UI.Controls.PrintParameters;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public)]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Alternates on each key-down, so the handler sends TAB on one event and skips the next.
        /// </summary>
        private bool tabSent;

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = PrintParametersForm.Items.GetForm(FormUID);
            // The form instance is looked up by its UID on each event; the handler holds no form
            // state of its own.
            PrintParametersForm.GetInstance(FormUID).OnFormResize();
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = PrintParametersForm.Items.GetForm(FormUID);
            // Skips the key-down that follows a sent TAB and resets the flag, so a TAB raised by
            // SendKeys cannot trigger another send.
            if (tabSent)
            {
                tabSent = false;
                return;
            }
            tabSent = true;
            ApplicationBase.Application.SendKeys("{TAB}");
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            PrintParametersForm formControl = PrintParametersForm.GetInstance(FormUID);
            formControl.MenuHighlightEventHandler();
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = PrintParametersForm.Items.GetForm(FormUID);
            var formControl = PrintParametersForm.GetInstance(FormUID);
            // The event is passed by reference, so the form's handler can change it for the
            // caller.
            formControl.PrintDocumentHandler(ref itemEvent);
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A new task is built on each print-data event, with the CanPrint caller value, and it
            // handles the data itself.
            var t = new CreatePrintParametersWizardTask(FormUID, Custom.PrintParameters.CreatePrintParametersWizardTask.CreatePrintParametersWizardTaskCaller.CanPrint);
            t.OnPrintData(ref itemEvent);
        }
    }
}
