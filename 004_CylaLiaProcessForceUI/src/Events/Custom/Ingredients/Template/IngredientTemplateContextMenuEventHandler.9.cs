/*
 * Handles context menu clicks on ingredient template forms after the click has happened.
 * MatrixContextMenuManager classifies the click. Add and Delete each build a new ingredient
 * template document, hand it to the matching row operation, and then dispose the context menu. Any
 * other menu may open item details instead. The before-click hook only defers to the base class.
 */
using CylaLia.Core.Application;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal class IngredientTemplateContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);

            switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
            {
                case MatrixContextMenuManager.ContextMenuEventType.Add:
                    // The "as" cast yields null if the factory returns something other than
                    // IIngredientTemplate, and that null is then passed straight to AddRow.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate);
                    // Each Add or Delete branch disposes the context menu and returns, so the
                    // default branch never runs for these clicks.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    return;

                case MatrixContextMenuManager.ContextMenuEventType.Delete:
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    return;

                default:
                    // Any menu whose ID starts with this prefix opens item details by activating
                    // menu "DORBEFEN_1"; other unmatched menus do nothing.
                    if (menuEvent.MenuUID.StartsWith("IngredientTmplItmDtlMenuID"))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_1").Activate();
                    }
                    break;

            }
        }
    }
}
