using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	/// <summary>
	/// Handles events only for the form type "DORBEFEN_IdgCategory"; the string must match that form's
	/// type exactly or no events reach this handler.
	/// </summary>
	[EnableEvent("DORBEFEN_IdgCategory")]
	class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		public IngredientCategoryEventHandler()
		{
			// Turns on resizing when the form first opens.
			isInitResizing = true;
			// Starts empty, so no controls on this form are validated.
			validatingControls = new List<string>();
		}
		/// <summary>
		/// Overridden with empty bodies, so these drag, press, key and focus events are accepted
		/// and do nothing.
		/// </summary>
		public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
		{

		}

		public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
		{

		}

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{

		}

		public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
		{

		}

		public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
