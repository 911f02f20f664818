/*
 * Handles the form unload, activate, deactivate, close and resize "before" events for a class
 * marked with EnableEvent; every override only passes its arguments to the ApplicationItemEvent
 * base, so the behavior is that of the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	[EnableEvent("DORBEFEN_IdgCategory")]
	class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		

		/// <summary>
		/// itemEvent is passed on by ref and left unchanged here, so any changes the base makes to
		/// it reach the caller.
		/// </summary>
		public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormUnLoadBefore(FormUID, ref itemEvent);
		}

		public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormActivateBefore(FormUID, ref itemEvent);
		}

		public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormDeactivateBefore(FormUID, ref itemEvent);
		}

		public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormCloseBefore(FormUID, ref itemEvent);
		}		

		public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormResizeBefore(FormUID, ref itemEvent);
		}
	}
}
