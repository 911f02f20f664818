using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Event handler for the print parameters form; every override below has an empty body, so each
    /// hook adds no behaviour of its own.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
       /// <summary>
       /// The event arrives by ref, so custom code placed here can change what the caller sees
       /// after the hook returns.
       /// </summary>
       public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Write custom code or swith core code.
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Write custom code or swith core code.
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Write custom code or swith core code.
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Write custom code or swith core code.
        }


        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Write custom code or swith core code.
        }

        }
    }
