/*
 * Handles context menu clicks on the "DORBEFEN_IgdTmpl" form. After each click the base handler
 * runs first, then the click is classified. Add-row and delete clicks go to
 * MatrixContextMenuManager together with a new ingredient template document built with an empty
 * key, and the context menu is then disposed. A menu whose UID starts with
 * "IngredientTmplItmDtlMenuID" activates the "DORBEFEN_1" menu instead.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal class IngredientTemplateContextMenuEventHandler  :  ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent,
            bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);

            // The event type is read again in the next else-if, so a click that is not an add-row
            // gets classified twice.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent)
                == MatrixContextMenuManager.ContextMenuEventType.AddNewRow)
            {
                // If the factory result is not an IIngredientTemplate, the as-cast passes null.
                MatrixContextMenuManager.AddRow(menuEvent,
                    UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.PFIngredientTemplate) as IIngredientTemplate);
                // Only the add and delete branches dispose the menu; the item-detail branch leaves
                // it in place.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent)
               == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent,
                    UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.PFIngredientTemplate) as IIngredientTemplate);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID.StartsWith("IngredientTmplItmDtlMenuID"))
            {
                ConnectionHolder.Application.Menus.Item("DORBEFEN_1").Activate();
            }
        }
    }
}
