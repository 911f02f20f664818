/*
 * Handles context-menu clicks on the ingredient daily value form once the click has been
 * processed. Add-row and delete-row commands go to the shared matrix menu helper. A copy command
 * duplicates the record shown on the form into a new one. The before-click hook does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{

    [EnableEvent("DORBEFEN_IdgDV")]
    class IngredientDailyValueContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent) {
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent) {
            // Each branch builds a fresh master data document from the factory and passes it to
            // the helper along with the event, then disposes the context menu right after the row
            // change.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add) {
                var parent = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                MatrixContextMenuManager.AddRow(menuEvent, parent);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            } else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete) {
                var parent = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                MatrixContextMenuManager.DeleteRow(menuEvent, parent);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            // This check is separate from the add/delete chain, so it runs on every click whatever
            // the outcome above.
            if (menuEvent.MenuUID == "ingCompyMn") {
                // Freezing stops the form from redrawing while its data is read, cloned and
                // written back, and it is released at the end.
                menuEvent.CurrentForm.Freeze(true);
                var parent = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                (parent as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                // The form is switched to add mode before the cloned data is written back, so the
                // copy appears as a new record.
                menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                parent.Clone();
                (parent as UIUDOBean).LoadToForm(menuEvent.CurrentForm);
                menuEvent.CurrentForm.Freeze(false);
            }
        }
    }
}
