/*
 * Overrides five after-event callbacks of ApplicationItemEvent and forwards each one unchanged to
 * the base implementation, passing the same form UID and event. As a result, every event handled
 * here behaves exactly as the base class defines, and the class adds no logic of its own.
 */
using CylaLia.ProcessForce.Infrastructure.Interfaces;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Controllers;
using CylaLia.Core.DI.Database;
using XComponent = CylaLia.ProcessForce.API.DI;
using CylaLia.ProcessForce.UI.Events.Controllers.Enumerators;
using CylaLia.Core.UI.MainMenu;
using CylaLia.Core.UI.MainMenu.Managers;
using CylaLia.Core;
using CylaLia.Core.Common.Reports;
using CylaLia.Core.Common.Reports.Editor;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed on by ref, so any change the base handler makes to it reaches
            // the caller.
            base.OnEditReportAfter(FormUID, ref itemEvent);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Custom logic added to any of these overrides can run before or after the base call.
            // Deleting the call drops the base handling for that event entirely.
            base.OnFormDataAddAfter(FormUID, ref itemEvent);
        }
    }
}
