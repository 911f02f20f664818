/*
 * Reacts to context-menu clicks on the DORBEFEN_IgdTmpl form once they have been processed.
 * MatrixContextMenuManager sorts each click into a type. Add-row and delete clicks act on a new
 * ingredient template document from the factory, then the context menu is disposed and the method
 * returns. Any other click whose menu ID starts with the detail prefix activates the DORBEFEN_1
 * menu.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
            {
                case MatrixContextMenuManager.ContextMenuEventType.AddRow:
                    // The factory is called with an empty string as key, and the as-cast gives
                    // null if the created object is not an IIngredientTemplate.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    return;

                case MatrixContextMenuManager.ContextMenuEventType.Delete:
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    return;
            }
            if (menuEvent.MenuUID.StartsWith("IngredientTmplItmDtlMenuID"))
            {
                // A detail menu entry opens the form behind the DORBEFEN_1 menu.
                ConnectionHolder.Application.Menus.Item("DORBEFEN_1").Activate();
            }
        }
    }
}
