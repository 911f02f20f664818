using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System.Collections.Generic;
// IngredientCategoryEventHandler.cs
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	/// <summary>
	/// The EnableEvent attribute ties this handler to the "DORBEFEN_IdgCategory" form type; changing
	/// the string detaches it from that form.
	/// </summary>
	[EnableEvent("DORBEFEN_IdgCategory")]

    /// <summary>
    /// IngredientCategoryEventHandler template class. 
    /// </summary>
    class IngredientCategoryEventHandler : ApplicationItemEvent
	{
        /// <summary>
        /// Class constructor.
        /// </summary>
        public IngredientCategoryEventHandler()
		{
			// Set in the constructor so the flag is already true before the first event arrives.
			isInitResizing = true;
			// Starts empty rather than null, so no control is validated until a name is added
			// here.
			validatingControls = new List<string>();
		}

		/// <summary>
		/// OnDragBefore event.
		/// </summary>
		public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		/// <summary>
		/// OnDragAfter event.
		/// </summary>
		public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		/// <summary>
		/// OnItemPressedBefore event.
		/// </summary>
		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		/// <summary>
		/// OnKeyDownBefore event.
		/// </summary>
		public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		/// <summary>
		/// OnGotFocusBefore event.
		/// </summary>
		public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
