/*
 * Handles clicks on the ingredient daily value form's context menu after the application has
 * processed them. For Add and Delete clicks, MatrixContextMenuManager gets a new daily value
 * master data object, adds or removes a matrix row through it, and then disposes the context menu.
 * The clone menu copies the displayed record into a new master data object, switches the form to
 * add mode, clones the data and loads it back into the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    class IngredientDailyValueContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Add and Delete are exclusive branches, but the clone check below is separate and
            // runs after either of them.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                MatrixContextMenuManager.AddRow(menuEvent, (API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.udoIdgDV)
                    as API.Documents.Ingredients.IIngredientDailyValueMasterData));

                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, (API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.udoIdgDV)
                    as API.Documents.Ingredients.IIngredientDailyValueMasterData));

                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            if (menuEvent.MenuUID == "ingCompyMn") // It is clone UID
            {
                // Freezing keeps the form from redrawing while it is read, switched to add mode
                // and refilled, until it is unfrozen at the end.
                menuEvent.CurrentForm.Freeze(true);
                API.Documents.Ingredients.IIngredientDailyValueMasterData iIdgDailyValMasterData = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.udoIdgDV)
                    as API.Documents.Ingredients.IIngredientDailyValueMasterData;
                iIdgDailyValMasterData.LoadFromForm(menuEvent.CurrentForm);

                // The data is read before this switch, so the clone starts from the record that
                // was shown.
                menuEvent.CurrentForm.Mode = BoFormMode.fm_ADD_MODE;

                iIdgDailyValMasterData.Clone();

                iIdgDailyValMasterData.LoadToForm(menuEvent.CurrentForm);

                menuEvent.CurrentForm.Freeze(false);
            }
        }
    }
}
