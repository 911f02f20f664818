/*
 * Handles item events for a print-parameters form by overriding five "before" event handlers of
 * ApplicationItemEvent with empty bodies.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Static;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Settings.Reporting.ReportingHeaders;
using PostSharp.Patterns;
using PostSharp.Patterns.Diagnostics;
using System.Windows.Forms;

using CylaLia.Core.UI;
using SAPbouiCOM;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect wraps each method with logging under the "extreeme" profile, so these
    /// empty handlers still emit log entries.
    /// </summary>
    [Log("extreeme")]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so the base class's own handling of these
        /// five events does not run for this handler.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {            
        }
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
      
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
