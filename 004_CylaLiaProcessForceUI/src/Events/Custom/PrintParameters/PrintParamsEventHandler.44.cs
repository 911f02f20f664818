/*
 * Item event handler whose five before-event overrides have empty bodies, so press, key-down,
 * focus and combo-select events reaching this class do nothing here.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The wildcard makes PostSharp's Log aspect cover every type in this namespace, including this
    /// handler's methods.
    /// </summary>
    [Log(AttributeTargetTypes = "CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.*")]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public PrintParamsEventHandler()
        {     

        }
        /// <summary>
        /// No override calls base, so the base class's versions of these hooks never run for this
        /// handler.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {           
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
         
        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
     
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
    
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
       
        }


    }
}
