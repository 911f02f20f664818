/*
 * On right-click over the "mtxIdg" matrix of the DORBEFEN_IdgDV form, builds the shared matrix
 * collection on first use and sets up the context menu. Every right-click also initializes
 * FormDataDuplicator for the form, which is disposed after the click.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    class IngredientDailyValueContextMenuInitializer : ApplicationRightClickEvent
	{
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
			if (formTypeEx == "DORBEFEN_IdgDV" && eventInfo.ItemUID == "mtxIdg")
			{
				if (!MatrixContextMenuManager.IsMatrixCollectionInitialized) MatrixContextMenuManager.InitializeMatrixCollection();
				var mi = ConnectionHolder.Application.Menus.Item("1280"); MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref mi);
			}
			// Runs for every right-click on the form, not only on the matrix.
			FormDataDuplicator.Initialize(eventInfo.CurrentForm);
		}
		public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
			// Released by form type, pairing with the per-click initialization above.
			FormDataDuplicator.Dispose(eventInfo.FormTypeEx);
		}
	}
}
