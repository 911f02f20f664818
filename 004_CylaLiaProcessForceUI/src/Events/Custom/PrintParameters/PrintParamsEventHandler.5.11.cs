/*
 * Handles item events for the print-parameters form by overriding five before-event hooks (print,
 * print data, edit report, choose-from-list and right-click) with empty bodies, so none of them
 * changes the event passed in.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Interfaces.Modal;

using CylaLia.Core.UI.PrintParameters;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.Core;
using static CylaLia.Core.UI.Events.PItemEvent;
using CylaLia.Core.UI.WinForms.Modal;
using CylaLia.Core.UI.MyFormsPF;
using CylaLia.Core.SystemInformation;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Common;

using CylaLia.Core.DI.Database.OrmLight.QueryManagers;
using CylaLia.Core.DI.Database.OrmLight;
using PostSharp.Patterns.Diagnostics;
using PostSharp;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The PostSharp Log aspect traces calls into this class's methods, and its priority of 1000
    /// orders it among other aspects on the class.
    /// </summary>
    [Log(AttributePriority = 1000)]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref but left untouched, so the caller gets the same event back.
        /// </summary>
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
    }
}
