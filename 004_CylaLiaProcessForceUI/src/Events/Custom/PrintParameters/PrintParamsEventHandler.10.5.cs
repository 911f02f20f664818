/*
 * Subclasses ApplicationItemEvent and overrides five after-event handlers (report edit,
 * choose-from-list, right-click, menu click, form data add), each with an empty body, so none runs
 * any code here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// With no access modifier, this class is internal to its assembly.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {   
        }
   
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {            
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }        
    }
}
