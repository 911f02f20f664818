/*
 * Empties the shared print-parameter collection, Collections.PrnParams, after a successful form
 * action. Five after-event overrides share one check: the wrapped event must be an
 * IBoEventTypesContainer and ActionSuccess must be true. A failed action or a differently typed
 * inner event leaves the collected parameters in place.
 */
using System;
using CylaLia.Core.UI.Events;
using SapFormEvents = SAPbouiCOM.Framework.FormEventArgs;
using SAPbouiCOM;
using CylaLia.ProcessForce.SharedResources;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Runtime.Utils;


namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {

        public override void OnEditReportAfter(System.String FormUID, ref PItemEvent itemEvent)
        {

            // The nested ifs act as one AND. The type test runs first, so ActionSuccess is read
            // only for container-typed events.
            if (itemEvent.InnerEvent is IBoEventTypesContainer)
                if (itemEvent.ActionSuccess == true)
                    Collections.PrnParams.Clear();
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.InnerEvent is IBoEventTypesContainer)
                if (itemEvent.ActionSuccess == true)
                    Collections.PrnParams.Clear();
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.InnerEvent is IBoEventTypesContainer)
                if (itemEvent.ActionSuccess == true)
                    Collections.PrnParams.Clear();
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.InnerEvent is IBoEventTypesContainer)
                if (itemEvent.ActionSuccess == true)
                    Collections.PrnParams.Clear();
        }

        /// <summary>
        /// Adding form data clears the parameters as well, after the same two checks as the other
        /// handlers.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.InnerEvent is IBoEventTypesContainer)
                if (itemEvent.ActionSuccess == true)
                    Collections.PrnParams.Clear();
        }
    }
}
