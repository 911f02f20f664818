/*
 * Reacts to menu clicks on the ingredient daily value form after the click has run. Matrix context
 * menu Add and Delete entries add or remove a row, each through a new daily value master data
 * object, and then dispose the context menu. The "ingCompyMn" menu reads the current form into
 * such an object, switches the form to add mode, clones the object and writes it back. The
 * matching right-click initializer sets up these menu entries.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    class IngredientDailyValueContextMenuEventHandler : ApplicationContextMenuEvent
	{
        /// <summary>
        /// The before-click hook does nothing, so every menu action is handled after the click.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
			}
		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
			if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
			{
				MatrixContextMenuManager.AddRow(menuEvent, (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoIngredientDailyValueMasterData) as IIngredientDailyValueMasterData));
				MatrixContextMenuManager.DisposeContextMenu(menuEvent);
			}
			else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
			{
				MatrixContextMenuManager.DeleteRow(menuEvent, (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoIngredientDailyValueMasterData) as IIngredientDailyValueMasterData));
				MatrixContextMenuManager.DisposeContextMenu(menuEvent);
			}
			// This check is separate from the Add/Delete chain, so it runs whichever branch above
			// was taken.
			if (menuEvent.MenuUID == "ingCompyMn")
			{
				// The form stays frozen from loading through cloning to writing back, and is
				// unfrozen only once the form holds the cloned data.
				menuEvent.CurrentForm.Freeze(true);
				var dailyValueMasterData = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoIngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
				(dailyValueMasterData as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

				// The mode changes after the form has been read and before the clone is written
				// back.
				menuEvent.CurrentForm.Mode = BoFormMode.fm_ADD_MODE;

				dailyValueMasterData.Clone();

				(dailyValueMasterData as UIUDOBean).LoadToForm(menuEvent.CurrentForm);

				menuEvent.CurrentForm.Freeze(false);
			}
		}
	}
}
