/*
 * Sets the shared pauseSync flag on NativeServices.PlansSynchronizer after key, focus,
 * combo-select and click item events, with each override making the same single assignment.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Native.Factories;
using CylaLia.ProcessForce.Native.Ingredients;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Threading;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	/// <summary>
	/// Registers this handler for the "DORBEFEN_IdgCategory" form only; every handled event on it
	/// pauses plan synchronisation.
	/// </summary>
	[EnableEvent("DORBEFEN_IdgCategory")]
	internal class IngredientCategoryEventHandler : ApplicationItemEvent
	{
		public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// Nothing in this class ever sets the flag back to false, so repeated events only
			// reassign true.
			NativeServices.PlansSynchronizer.pauseSync = true;
		}

		public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
		{
			NativeServices.PlansSynchronizer.pauseSync = true;
		}

		public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// Losing focus also sets the flag to true rather than resuming, so leaving a field
			// does not undo the pause.
			NativeServices.PlansSynchronizer.pauseSync = true;
		}

		public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
		{
			NativeServices.PlansSynchronizer.pauseSync = true;
		}

		/// <summary>
		/// FormUID and itemEvent go unused, so every click on this form is treated alike.
		/// </summary>
		public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
			NativeServices.PlansSynchronizer.pauseSync = true;
		}
	}
}
