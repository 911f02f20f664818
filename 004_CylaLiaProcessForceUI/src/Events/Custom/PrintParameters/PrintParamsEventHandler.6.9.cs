/*
 * Overrides five before-event hooks of ApplicationItemEvent with empty bodies, so no base
 * implementation runs for them and each call returns with itemEvent unchanged.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core;
using CylaLia.Core.Helpers;
using SAPbouiCOM;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.Native;
using CylaLia.ProcessForce.Source.Reports;
using CylaLia.ProcessForce.UI.Events.Custom.Source;
using CylaLia.ProcessForce.UI.Events.Custom.Settings;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// This hook neither calls base nor reads FormUID, so a menu click reaching this handler
        /// has no effect here.
        /// </summary>
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The add, update, delete and load hooks follow the same empty pattern.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
