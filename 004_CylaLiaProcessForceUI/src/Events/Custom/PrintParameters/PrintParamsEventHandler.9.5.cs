/*
 * Routes application item events to the print-parameters form instance registered under the
 * event's form UID, and ignores events for any other form. Each handler first checks that the UID
 * is found and only then looks the form up, so a lookup never runs for an unrelated form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PrintParameters;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The PostSharp logging aspect is applied to types matching the CylaLia.* pattern.
    /// </summary>
    [Log(AttributeTargetTypes = "CylaLia.*")]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (PrintParamsForm.CheckFormFoundByUID(FormUID))
            {
                PrintParamsForm.LookupForm(FormUID).OnResizeAfter();
            }
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if(PrintParamsForm.CheckFormFoundByUID(FormUID))
            {
                var form = PrintParamsForm.LookupForm(FormUID);
                // Only the Enter key is handled; any other key falls through the switch and does
                // nothing.
                switch (itemEvent.FormKey)
                {
                    case CylaLia.Core.UI.Events.Constans.KeyDown.Enter:
					{
                        form.OnEnterClick();
                        break;
					}
                }
            }
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (PrintParamsForm.CheckFormFoundByUID(FormUID))
            {
                PrintParamsForm.LookupForm(FormUID).OnMenuItemMenuHighlight();
            }
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (PrintParamsForm.CheckFormFoundByUID(FormUID))
            {
                PrintParamsForm.LookupForm(FormUID).FormReportAfter();
            }
        }

        /// <summary>
        /// This event is kept apart from OnPrintAfter: the print-data event goes to FormReportData
        /// rather than FormReportAfter.
        /// </summary>
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (PrintParamsForm.CheckFormFoundByUID(FormUID))
            {
                PrintParamsForm.LookupForm(FormUID).FormReportData();
            }
        }
    }
}
