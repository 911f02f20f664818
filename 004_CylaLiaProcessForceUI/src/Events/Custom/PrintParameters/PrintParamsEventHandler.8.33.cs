/*
 * Handles print-parameter form events by overriding five form-lifecycle callbacks after the fact
 * (load, unload, activate, deactivate, close), each with an empty body, so none of these events
 * triggers any action here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Classes;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.Forms.Menu;
using SAPbouiCOM;
using CylaLia.Core.UI.Custom;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.CustomReports;
using CylaLia.Core.Forms;
using CylaLia.ProcessForce.API.Customization.UDFPanels;
using CylaLia.Core.Documents;
using CylaLia.Core.DataBinding.Mapper;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.MenuManagement;
using CylaLia.ProcessForce.Contracts;
using CylaLia.ProcessForce.SDK;
using CylaLia.Core.Composition;
using CylaLia.Core.Helpers.Print;
using CylaLia.Core.Service;
using CylaLia.Core.UDF.Model;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.Forms.PrintCommands;
using CylaLia.ProcessForce.Forms.QualityManagment;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Derives from ApplicationItemEvent; none of the overrides calls the base method, so whatever
    /// the base class does for these five events is skipped for this handler.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Receives the form UID and the event by reference but neither reads nor changes them.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Like the other overrides, leaves itemEvent unchanged, so the event reaches later code
        /// unmodified.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
