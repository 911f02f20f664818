using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	/// <summary>
	/// Binds this handler to the "DORBEFEN_IdgCategory" screen; each override only forwards to the
	/// base handler, so the shared before-event behaviour applies unchanged and the ref itemEvent
	/// reaches it as received.
	/// </summary>
	[EnableEvent("DORBEFEN_IdgCategory")]
	class IngredientCategoryEventHandler : ApplicationItemEvent
	{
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
		/// Link presses in a grid row also pass straight through to the base handling.
		/// </summary>
		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
		}
	}
}
