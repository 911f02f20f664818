/*
 * Handles item events for a print-parameters form by overriding five after-event hooks of
 * ApplicationItemEvent with empty bodies, so none of them acts on the form, and because base is
 * never called, any base implementation of these hooks is skipped for this handler.
 */
using System.Windows.Forms;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.BO;
using CylaLia.Core.UI;
using CylaLia.Core.Design;
using CylaLia.Core.Support;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Config;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.API;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Events;
using CylaLia.Core.UDT;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region ISBO_EventReceiver Members

        /// <summary>
        /// PostSharp's Log aspect wraps each empty override, so logging is the only effect these
        /// events have here.
        /// </summary>
        [Log]
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [Log]
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [Log]
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [Log]
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        #endregion
    }
}
