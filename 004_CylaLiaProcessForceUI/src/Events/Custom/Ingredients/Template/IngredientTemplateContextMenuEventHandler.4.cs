/*
 * Reacts to context-menu clicks on "DORBEFEN_IgdTmpl" forms, after the base class has handled the
 * click. MatrixContextMenuManager classifies the event. For Add or Delete, a new
 * ingredient-template document is created through UdoFactoryClass and passed to AddRow or
 * DeleteRow, and then the context menu is disposed. Item-detail menu IDs activate another
 * application menu instead.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.API.Core.Factory;
using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
            // Add is tested before Delete. Only the first matching branch runs.
            if (GetContextMenuEventType(menuEvent) == ContextMenuEventType.Add)
            {
                // The as-cast gives null if the factory's result does not implement
                // IIngredientTemplate.
                AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_IgredientTemplate) as IIngredientTemplate);
                // Disposal runs only after the row operation has returned.
                DisposeContextMenu(menuEvent);
            }
            else if (GetContextMenuEventType(menuEvent) == ContextMenuEventType.Delete)
            {
                DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_IgredientTemplate) as IIngredientTemplate);
                DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID.StartsWith("IngredientTmplItmDtlMenuID"))
            {
                // Any menu whose ID starts with the item details prefix opens the "DORBEFEN_1" menu.
                ConnectionHolder.Application.Menus.Item("DORBEFEN_1").Activate();
            }
        }



    }
}
