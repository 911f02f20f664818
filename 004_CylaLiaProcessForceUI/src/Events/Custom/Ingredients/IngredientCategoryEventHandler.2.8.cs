/*
 * Handles item events for the ingredient category form by overriding five "before" callbacks of
 * ApplicationItemEvent. Each override only forwards the form ID and the event, by reference, to
 * the base implementation, so each of these events is handled exactly as the base class handles
 * it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute binds this handler to the form type "DORBEFEN_IdgCategory"; events from other
    /// forms never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Because itemEvent is passed by ref, any change the base method makes to it is visible to
		/// the caller that raised the event.
		/// </summary>
		public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnLostFocusBefore(FormUID, ref itemEvent);
		}

		public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnComboSelectBefore(FormUID, ref itemEvent);
		}

		public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnClickBefore(FormUID, ref itemEvent);
		}

		public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnDoubleClickBefore(FormUID, ref itemEvent);
		}

		/// <summary>
		/// The same forwarding applies when a link in a matrix is pressed.
		/// </summary>
		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
		}
	}
}
