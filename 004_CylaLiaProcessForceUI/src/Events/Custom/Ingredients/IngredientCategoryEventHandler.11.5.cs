using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	/// <summary>
	/// Binds this handler to forms of type DORBEFEN_IdgCategory; events from other form types never
	/// reach these overrides.
	/// </summary>
	[EnableEvent("DORBEFEN_IdgCategory")]
	internal class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Empty overrides leave these events without any handling of their own.
		/// </summary>
		public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// Keeps the default print handling.
			base.OnPrintAfter(FormUID, ref itemEvent);
		}
	}
}
