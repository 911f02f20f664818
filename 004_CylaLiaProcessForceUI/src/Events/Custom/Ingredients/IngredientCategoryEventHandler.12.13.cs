/*
 * Subclasses ApplicationItemEvent for the key named in the EnableEvent attribute and overrides
 * five after-event callbacks with empty bodies; it keeps no state and needs no call order.
 */
using CylaLia.Core.Common;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Native.Extensions;
using CylaLia.ProcessForce.UI.Extensions;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using PostSharp.Extensibility;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these empty overrides calls base, so any base-class behaviour for these five
        /// events does not run for this handler.
        /// </summary>
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
