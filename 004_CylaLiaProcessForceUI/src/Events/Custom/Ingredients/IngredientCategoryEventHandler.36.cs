/*
 * Handles item events for the form item named in EnableEvent: it sets up resize and validation
 * state when constructed, and overrides five item hooks with empty bodies, so only their PostSharp
 * logging runs.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	[EnableEvent("DORBEFEN_IdgCategory")]
	internal class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		public IngredientCategoryEventHandler()
		{
			isInitResizing = true;
			// Starts with an empty list, so no control names are listed for validation until some
			// are added.
			validatingControls = new List<string>();
		}

		/// <summary>
		/// The body does nothing, so the call is only traced by the Log aspect.
		/// </summary>
		[Log]
		public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		[Log]
		public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		[Log]
		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		[Log]
		public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		[Log]
		public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
