/*
 * Declares an item-event handler for the print parameters form type whose before-load, unload and
 * activate hooks are all overridden with empty bodies, so none of them does any work.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Common.Logging;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [ExtremeLogPostSharp]
    [FormTypes(PFConstants.FormType.PrintParameters)]
    [HandlerType(Enums.HandlerType.Custom)]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls base, so any behaviour in the inherited methods is skipped
        /// for this form, and itemEvent, though passed by ref, is never changed.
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

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
