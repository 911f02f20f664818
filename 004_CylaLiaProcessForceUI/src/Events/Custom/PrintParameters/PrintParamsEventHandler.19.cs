/*
 * Derives from ApplicationItemEvent and overrides five before-event hooks (item press, key down,
 * focus gain, focus loss and combo select), each with an empty body, so none of those events runs
 * code here.
 */
using CylaLia.Core.UI.Events;
using NLog;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler: ApplicationItemEvent
    {
        public PrintParamsEventHandler() {}

        /// <summary>
        /// The itemEvent argument arrives by ref but is left unchanged.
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
