using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Matrixes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	/// <summary>
	/// Binds this handler to the screen type "DORBEFEN_IdgCategory", so these overrides replace the
	/// base before-stage handling only for that screen.
	/// </summary>
	[CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
	internal class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// The before-stage handlers below are left empty on purpose, overriding the base behaviour
		/// with no action.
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
