/*
 * Handles context-menu clicks on the DORBEFEN_IgdTmpl form after they complete. Matrix add and
 * delete menus go through MatrixContextMenuManager with a new ingredient template document, and
 * then the context menu is disposed. Item-detail menu IDs activate another application menu
 * instead. The Before callback does nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The event type is looked up again in the delete branch, so the helper may be queried
            // twice per click.
            if (CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // A document is made on each click; the as-cast yields null if the factory result
                // is not an IIngredientTemplate.
                var ingredientTemplate = UdoFactoryClass
                    .CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate;
                CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.AddRow(menuEvent, ingredientTemplate);
                CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                var ingredientTemplate = UdoFactoryClass
                   .CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate;
                CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.DeleteRow(menuEvent, ingredientTemplate);
                CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID.StartsWith("IngredientTmplItmDtlMenuID"))
            {
                var menu = ConnectionHolder.Application.Menus.Item("DORBEFEN_1");                
                menu.Activate();
            }

        }
    }
}
