/*
 * Handles five "before" item events (matrix load, data source load, form load, form unload and
 * form activate) by overriding the ApplicationItemEvent hooks with empty bodies, so each event
 * reaches this class and returns without any action.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Components;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.UserFields.Filters;
using CylaLia.ProcessForce.API.AutomaticNumeration;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Components.EventFilters;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Components.Managers;
using CylaLia.ProcessForce.API.DocumentsEventArgs;
using CylaLia.ProcessForce.UI.Docs;
using CylaLia.ProcessForce.UI.Docs.UDFManagers;
using Headers = CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Components.Headers;
using CylaLia.Core.UI.FormEvents;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event argument is passed by ref, but none of these overrides assigns it or reads it,
        /// so the caller gets back the same values it passed in.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }


        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }


        /// <summary>
        /// Nothing is checked or released before the form unloads.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
