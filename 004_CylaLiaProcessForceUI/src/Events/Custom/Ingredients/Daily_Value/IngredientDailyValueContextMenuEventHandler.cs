/*
 * Reacts to menu clicks on the daily value form. After the click, add and delete commands go to
 * MatrixContextMenuManager with a new daily value document, and the context menu is then disposed.
 * The "ingCompyMn" menu instead copies the form's current data into a new document. It then
 * switches the form to add mode and writes the data back to the form.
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
    internal class IngredientDailyValueContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The event type is looked up again for the delete branch. Each branch passes a fresh
            // document created with an empty key and then disposes the menu.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            // This check is separate from the add and delete branches, so it runs whatever they
            // did.
            if (menuEvent.MenuUID == "ingCompyMn")
            {
                // Freezing holds back redraws until the unfreeze below, so the load, mode change
                // and reload show as one update.
                menuEvent.CurrentForm.Freeze(true);
                var obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (obj as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                // The form's data has already been read, so the add-mode switch does not affect
                // what was loaded.
                menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                obj.Clone();
                (obj as UIUDOBean).LoadToForm(menuEvent.CurrentForm);
                menuEvent.CurrentForm.Freeze(false);
            }
        }
    }
}
