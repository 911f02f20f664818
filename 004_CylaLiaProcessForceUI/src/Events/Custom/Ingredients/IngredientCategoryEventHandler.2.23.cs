/*
 * Handles item events for the target named in the attribute below, and each override only forwards
 * to the base ApplicationItemEvent, so behaviour stays that of the base until code is added around
 * those calls.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	[EnableEvent("DORBEFEN_IdgCategory")]
	internal class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// itemEvent is passed by ref, so any change made to it before the base call is seen by the
		/// base and by the caller.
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

		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
		}
	}
}
