/*
 * Declares an ApplicationItemEvent subclass whose five before-event overrides, for click,
 * double-click, matrix link, matrix collapse and validate, all have empty bodies.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;

using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UserLog;
using CylaLia.ProcessForce.Models.Base;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Enums;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters;
using System.Windows.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.DependencyInjection;
using CylaLia.ProcessForce.Models.Security;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// None of these overrides call base, so any base implementation of these events is not invoked
    /// when they dispatch to this class.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Although itemEvent is passed by ref, the empty body leaves it as received.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
