/*
 * Declares an item-event handler, derived from ApplicationItemEvent, whose overridden after-event
 * hooks for data add, update, delete and load and for picker clicks all have empty bodies.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	[EnableEvent("DORBEFEN_IdgCategory")]
	class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		#region FormEvents
		/// <summary>
		/// None of these overrides calls base, so any base implementation of these hooks is not run
		/// for this handler.
		/// </summary>
		public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
		{
			
		}
		public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		#endregion

	}
}
