/*
 * Handles item events for the form type named in the EnableEvent attribute. The constructor turns
 * on initial resizing and starts an empty list of validating controls, while the drag,
 * item-pressed, key-down and got-focus overrides do nothing.
 */
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	[EnableEvent("DORBEFEN_IdgCategory")]
	internal class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		public IngredientCategoryEventHandler()
		{
			this.isInitResizing = true;
			// Starts empty, so no control is listed for validation until a name is added.
			this.validatingControls = new List<string>();
		}

		/// <summary>
		/// These overrides have empty bodies and leave itemEvent unchanged.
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
