/*
 * Overrides five after-event handlers of the item event base class with empty bodies and no base
 * calls, so form data updates, deletes, loads, picker clicks and grid sorts do nothing here.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// PostSharp's Log aspect still records each call to this empty handler; the delete and
        /// picker handlers lack it.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }



        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }


        [Log]
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }



        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }


        [Log]
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
