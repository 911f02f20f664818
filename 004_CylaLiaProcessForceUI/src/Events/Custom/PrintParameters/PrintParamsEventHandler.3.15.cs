/*
 * Overrides five before-event form handlers of ApplicationItemEvent, each with an empty body, so
 * those events do nothing in this class.
 */
using CylaLia.Core.UI.Events;
using NLog;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// No override calls base, so any logic the base class has in these five handlers is skipped
    /// for this type.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// The itemEvent parameter is passed by ref but left unchanged here, as in each other
        /// override.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }// OnFormDeactivateBefore

        
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }// OnFormCloseBefore

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }// OnFormResizeBefore

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }// OnFormKeyDownBefore

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }// OnFormMenuHighLightBefore
    }
}
