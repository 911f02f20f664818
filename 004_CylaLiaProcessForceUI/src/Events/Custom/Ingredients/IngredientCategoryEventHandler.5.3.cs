/*
 * Handles item events for the single form type named in the EnableEvent attribute by overriding
 * five before-event callbacks with empty bodies, so none of them acts on the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Classes;
using CylaLia.ProcessForce.Classes.BaseProduction;
using CylaLia.ProcessForce.Classes.PP;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients {
    /// <summary>
    /// Registers this handler only for events of the form type "DORBEFEN_IdgCategory".
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent{
		/// <summary>
		/// Although itemEvent is passed by reference, this body leaves it as received, as do the
		/// other four overrides.
		/// </summary>
		public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent) {
		}
		public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent) {
		}
		public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent) {
		}
		public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent) {
		}
		public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent) {
		}
		

	}
}
