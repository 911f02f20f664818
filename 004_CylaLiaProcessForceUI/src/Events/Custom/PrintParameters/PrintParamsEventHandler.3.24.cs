/*
 * Overrides five before-event hooks of ApplicationItemEvent, each with an empty body, so this
 * class adds no handling for these events.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {


        /// <summary>
        /// The ref parameter would let a hook change itemEvent, but none of these overrides touches
        /// it or FormUID.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
          
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }
    }
}
