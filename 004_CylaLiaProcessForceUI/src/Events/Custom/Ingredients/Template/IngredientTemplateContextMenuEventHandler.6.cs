/*
 * Handles context-menu clicks on DORBEFEN_IgdTmpl forms after they run. Add and Delete clicks
 * insert or remove a matrix row through MatrixContextMenuManager, passing a newly created
 * ingredient template document, and then dispose the context menu. Menu IDs starting with
 * IngredientTmplItmDtlMenuID instead activate the DORBEFEN_1 menu. Every path finishes by calling
 * the base handler.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Add is tested before Delete, so at most one row operation runs per click.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udo_IngredientTemplate) as IIngredientTemplate);
                // The menu is disposed only after the row change has been made.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udo_IngredientTemplate) as IIngredientTemplate);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID.StartsWith("IngredientTmplItmDtlMenuID"))
            {
                // Any menu ID beginning with IngredientTmplItmDtlMenuID opens the DORBEFEN_1 screen
                // through the application menus.
                ConnectionHolder.Application.Menus.Item("DORBEFEN_1").Activate();
            }
            // This runs for every click, including menu IDs that match no branch above.
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
        }
    }
}
