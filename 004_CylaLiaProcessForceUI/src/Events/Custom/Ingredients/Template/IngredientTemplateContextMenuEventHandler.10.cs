/*
 * Reacts to context-menu clicks on the "DORBEFEN_IgdTmpl" form after the base handler has run.
 * When MatrixContextMenuManager classifies a click as Add or Delete, the matrix row is changed
 * using a fresh ingredient-template document from the factory. The context menu is then disposed
 * and handling stops. Any other menu whose UID starts with "IngredientTmplItmDtlMenuID" activates
 * the "DORBEFEN_1" menu item instead.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Model;
using CylaLia.ProcessForce.UI.Actions.Events.Custom;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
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

            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                   MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // The cast uses "as", so if the factory returns an object that is not an
                // IIngredientTemplate, AddRow receives null.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                return;
            }

            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                   MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientTemplate) as API.Documents.Ingredients.IIngredientTemplate);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                return;
            }
            // This is reached only when the click is neither Add nor Delete. Because it is a
            // prefix check, any menu UID that begins with this text matches.
            if (menuEvent.MenuUID.StartsWith("IngredientTmplItmDtlMenuID"))
            {
                ConnectionHolder.Application.Menus.Item("DORBEFEN_1").Activate();
            }
        }
    }
}
