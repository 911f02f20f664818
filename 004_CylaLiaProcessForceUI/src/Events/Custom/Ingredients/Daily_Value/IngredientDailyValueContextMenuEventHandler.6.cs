/*
 * Reacts after a click on the ingredient daily value form's menus. It handles the matrix context
 * menu's add and delete entries and a copy entry. For add or delete, it creates an empty daily
 * value document from the factory and passes it to MatrixContextMenuManager with the event, then
 * disposes the context menu. For copy, it loads the current form into a document, switches the
 * form to add mode, clones the document and writes it back.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal class IngredientDailyValueContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Add and delete exclude each other, but the copy check below is a separate if, so it
            // is tested after either branch too.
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
            if (menuEvent.MenuUID == "ingCompyMn")
            {
                // Freezing keeps the form from redrawing while it is read, switched to add mode
                // and refilled, until the unfreeze below.
                menuEvent.CurrentForm.Freeze(true);
                var oUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (oUDO as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                // Add mode is set before the cloned data is written back, so the form then holds a
                // new record to add rather than the loaded one.
                menuEvent.CurrentForm.Mode = BoFormMode.fm_ADD_MODE;
                oUDO.Clone();
                (oUDO as API.Core.UIUDOBean).LoadToForm(menuEvent.CurrentForm);
                menuEvent.CurrentForm.Freeze(false);
            }
        }
    }
}
