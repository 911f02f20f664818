/*
 * Overrides five after-event callbacks of ApplicationItemEvent, and every override has an empty
 * body, so none of these events does any work here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Forms;
using CylaLia.Core.DI;
using System.Resources;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// These overrides replace the base members and never call base, so any base-class logic for
    /// these five events is not run.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// FormUID and itemEvent are ignored, and itemEvent is passed by ref but left unchanged.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
