/*
 * Overrides five after-event item handlers of ApplicationItemEvent with empty bodies, so focus,
 * combo-select, click and double-click events routed to this class do nothing here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Declared with no access modifier, so the class is internal to its assembly.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override receives the item event by ref, but none reads or changes it.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
        }
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
          
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
          
        }
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
         
       }
    }
}
