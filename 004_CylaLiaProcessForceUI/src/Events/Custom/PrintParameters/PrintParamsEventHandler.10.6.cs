/*
 * Receives the after-phase of form resize, key-down, menu highlight, print and print-data events,
 * and handles each one by doing nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Controls;
using CylaLia.ProcessForce.UI.Controls.SystemForm;
using CylaLia.ProcessFrorce.API.UIHelpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The PostSharp Log aspect adds diagnostic logging around the methods, so even these empty
    /// handlers are logged when they run.
    /// </summary>
    [Log]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No override calls the base method, so any base behaviour for these five events does not
        /// run.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
