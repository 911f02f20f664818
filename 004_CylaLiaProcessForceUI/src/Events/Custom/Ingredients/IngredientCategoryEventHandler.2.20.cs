namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	using CylaLia.Core.UI.Attributes;
	using CylaLia.Core.UI.Events;
	using CylaLia.ProcessForce.Resources.i18n;
	/// <summary>
	/// Binds this handler to the form type "DORBEFEN_IdgCategory"; only events from that form reach
	/// these overrides.
	/// </summary>
	[EnableEvent("DORBEFEN_IdgCategory")]
	internal class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// The before-event overrides are intentionally empty, so these events run no custom logic
		/// on this form.
		/// </summary>
		public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
