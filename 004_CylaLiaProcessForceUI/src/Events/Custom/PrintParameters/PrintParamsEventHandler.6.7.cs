/*
 * Overrides five after-event item handlers inherited from ApplicationItemEvent, covering got
 * focus, lost focus, combo selection, click and double click. Each override has an empty body, so
 * none of them reads or changes the form or the event passed in.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Common;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.RecordBuilders;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [ExtremeExceptionLogging(rethrow: true), ExtremeDebugLogging]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        #region Box Event (s)

        #region AfterRender

        /// <summary>
        /// itemEvent is passed by ref, so an override could alter the caller's event, but these
        /// bodies leave it untouched.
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
        #endregion
        #endregion
    }
}
