namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using System.Windows.Forms;
    using CylaLia.Core;
    using CylaLia.Core.Forms;
    using CylaLia.Core.Helpers;
    using CylaLia.Core.Menu;
    using CylaLia.Core.ProcessFormsManagement;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents;
    using CylaLia.ProcessForce.API.Events.Data;
    using CylaLia.ProcessForce.API.Events.Data.Event;
    using CylaLia.ProcessForce.Database.Enums;
    using CylaLia.ProcessForce.Database.Interfaces;
    using CylaLia.ProcessForce.UI.Events.Custom.Controls;
    using SAPbouiCOM;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Event handler for Print Parameters.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Form load method.
        /// </summary>
        /// <param name="FormUID">Form UID.</param>
        /// <param name="itemEvent">eent that was raised.</param>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Form unload method.
        /// </summary>
        /// <param name="FormUID">Form UID.</param>
        /// <param name="itemEvent">Event that was raised.</param>
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Form Activate Method.
        /// </summary>
        /// <param name="FormUID">Form UID.</param>
        /// <param name="itemEvent">Event that was raised.</param>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// When form is deactivated this method becomes activated.
        /// </summary>
        /// <param name="FormUID">Form ID.</param>
        /// <param name="itemEvent">An Event that was raised.</param>
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Form close method.
        /// </summary>
        /// <param name="FormUID">Form ID.</param>
        /// <param name="itemEvent">An Event that was raised.</param>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
