/*
 * Handles five before-events raised through ApplicationItemEvent: matrix load, data source load,
 * form load, form unload and form activate. Each override has an empty body and never calls the
 * base method, so any base behaviour for these events is replaced by doing nothing, and the passed
 * item event is left unchanged.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Other ApplicationItemEvent hooks are not overridden here, so they keep their base behaviour.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so a handler could replace the caller's event object; none
        /// of these bodies does.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                // A bare throw rethrows the caught exception and keeps its original stack trace.
                throw;
            }
            finally
            {
            }
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }


        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }
    }
}
