/*
 * Subclasses ApplicationItemEvent and overrides five before-stage callbacks: matrix load, data
 * source load, form load, form unload and form activate. Each override only passes the form ID and
 * the event, wrapped in an anonymous object, to ExtreamDebug. None of them calls the base method
 * or changes itemEvent, even though it arrives by ref.
 */
using CylaLia.Core.UI.Events;
using System.Windows.Forms;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Matrix;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The whole handler is one debug log call, and the four overrides below follow the same
        /// pattern.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Core.Logging.DiLoggerManager.ExtreamDebug("OnMatrixLoadBefore", new { FormUID, itemEvent });
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Core.Logging.DiLoggerManager.ExtreamDebug("OnDataSourceLoadBefore", new { FormUID, itemEvent });
        }


        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Core.Logging.DiLoggerManager.ExtreamDebug("OnFormLoadBefore", new { FormUID, itemEvent });
        }

        /// <summary>
        /// Like the others, the unload handler only logs and leaves itemEvent unchanged.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Core.Logging.DiLoggerManager.ExtreamDebug("OnFormUnLoadBefore", new { FormUID, itemEvent });
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Core.Logging.DiLoggerManager.ExtreamDebug("OnFormActivateBefore", new { FormUID, itemEvent });
        }
    }
}
