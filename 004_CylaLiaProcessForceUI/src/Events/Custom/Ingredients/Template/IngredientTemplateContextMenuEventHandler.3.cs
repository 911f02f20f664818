/*
 * Handles context-menu clicks on the DORBEFEN_IgdTmpl form once they have run: Add or Delete
 * changes a matrix row through MatrixContextMenuManager, using a new ingredient template document,
 * and then disposes the menu. A menu whose UID starts with IngredientTmplItmDtlMenuID activates
 * menu DORBEFEN_1 instead.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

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
            try
            {
                // Add is tested first and the event type is read again for Delete, so only a menu
                // that is neither reaches the UID prefix test.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // If the created document is not an IIngredientTemplate, the as cast passes
                    // null rather than throwing.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProductionIngredientTemplate) as IIngredientTemplate);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ProductionIngredientTemplate) as IIngredientTemplate);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (menuEvent.MenuUID.StartsWith("IngredientTmplItmDtlMenuID"))
                {
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_1").Activate();
                }
            }
            catch { throw; }
            finally { }
        }
    }
}
