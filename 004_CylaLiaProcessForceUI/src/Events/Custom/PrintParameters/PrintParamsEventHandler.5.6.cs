/*
 * Handles print-parameter form events by deriving from ApplicationItemEvent and overriding five
 * before-event hooks (print, print data, edit report, choose-from-list and right click), each with
 * an empty body.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Application;
using CylaLia.Core.UI.Events.Finders;
using CylaLia.Core.Application.Wpf;
using SAPbouiCOM;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// No override calls its base method, so the base implementation of these hooks is not run for
    /// this handler, and each ref itemEvent is returned unchanged.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        #region override method
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        #endregion
    }
}
