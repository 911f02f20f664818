/*
 * Handles item events for one screen by subclassing ApplicationItemEvent; each of the five
 * before-event overrides passes the form ID and event straight to the base method, so behavior
 * matches the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	/// <summary>
	/// Registers this handler for the DORBEFEN_IdgCategory screen through the EnableEvent attribute.
	/// </summary>
	[EnableEvent("DORBEFEN_IdgCategory")]
	internal class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Because itemEvent is passed by ref, any change the base method makes to it reaches the
		/// caller.
		/// </summary>
		public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
		}

		public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnValidateBefore(FormUID, ref itemEvent);
		}

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnMatrixLoadBefore(FormUID, ref itemEvent);
		}

		public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnDataSourceLoadBefore(FormUID, ref itemEvent);
		}

		/// <summary>
		/// Code placed before the base call would run ahead of the default form-load handling.
		/// </summary>
		public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormLoadBefore(FormUID, ref itemEvent);
		}
	}
}
