/*
 * Overrides five after-event hooks of ApplicationItemEvent with empty bodies, so these events on
 * this form run no code here and no base implementation is called.
 */
using System.Diagnostics.CodeAnalysis;

using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ReceiptFromProduction;
using CylaLia.ProcessForce.API.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; events from other forms never reach
    /// these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    [SuppressMessage("ReSharper", "RedundantAssignment")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The by-ref itemEvent is left as it came in, so the caller sees the same event values
        /// after return.
        /// </summary>
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Nothing chosen from the list is copied onto the form here.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Menu clicks on this form get no handling from this class.
        /// </summary>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
