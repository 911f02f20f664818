using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	/// <summary>
	/// Events from forms of type "DORBEFEN_IdgCategory" reach this handler; the empty overrides below
	/// stop any base handling for these events on that form.
	/// </summary>
	[EnableEvent("DORBEFEN_IdgCategory")]
	internal class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Left empty so key presses on this form run no extra logic.
		/// </summary>
		public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
