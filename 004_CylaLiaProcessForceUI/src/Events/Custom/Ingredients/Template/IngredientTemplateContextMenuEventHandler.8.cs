/*
 * Acts on clicks in the ingredient template form's context menu once each click has completed.
 * Add-row and delete choices go to the shared matrix menu helper, together with an ingredient
 * template document created by the factory, and the item-details entry opens another screen.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;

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

            // Add-row is tested before delete; when neither matches, the menu UID prefix decides
            // whether item details open.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                // The `as` cast yields null rather than throwing if the factory returns another
                // type.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate);
                // Only the add and delete paths dispose the menu, each after its row action.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID.StartsWith("IngredientTmplItmDtlMenuID"))
            {
                // Activating menu "DORBEFEN_1" opens the item details screen.
                var menu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_1");
                // The match is by prefix, so any menu UID that begins with that text reaches this
                // step.
                menu.Activate();
            }
        }
    }
}
