/*
 * Handles context-menu clicks on "DORBEFEN_IgdTmpl" forms, acting only after the click. Add and
 * delete clicks change a matrix row through the matrix context-menu helper, passing a newly
 * created ingredient template document, and then dispose of the context menu. A click on a menu
 * whose ID starts with "IngredientTmplItmDtlMenuID" instead activates the application menu
 * "DORBEFEN_1". The before-click callback does nothing.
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
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // The template is created with an empty key and cast with as, so AddRow receives
                // null if the factory result is not an IIngredientTemplate.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID.StartsWith("IngredientTmplItmDtlMenuID"))
            {
                ConnectionHolder.Application.Menus.Item("DORBEFEN_1").Activate();
            }
        }
    }
}
