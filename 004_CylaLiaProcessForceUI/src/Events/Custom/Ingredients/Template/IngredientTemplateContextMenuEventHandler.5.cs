/*
 * Reacts after a context-menu click on the ingredient template form. Add and Delete entries are
 * recognised through GetContextMenuEventType. Each builds a new ingredient template object from
 * UdoFactoryClass and passes it to AddRow or DeleteRow, then disposes the context menu. Menu IDs
 * starting with the item-detail prefix activate menu "DORBEFEN_1". The before-click override does
 * nothing.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menus;

using CylaLia.ProcessForce.API;

using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Core.Collections;


using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Interfaces;
using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;
using CylaLia.ProcessForce.API.Exceptions;
using IForm = CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The type is looked up again in the else-if, so a Delete click calls
            // GetContextMenuEventType twice.
            if (GetContextMenuEventType(menuEvent) == ContextMenuEventType.Add)
            {
                // The factory result is cast with "as", so a result of another type reaches AddRow
                // as null.
                AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idgTemplate) as IIngredientTemplate);
                // The early return skips the checks below once the row work is done.
                DisposeContextMenu(menuEvent);
                return;
            }
            else if (GetContextMenuEventType(menuEvent) == ContextMenuEventType.Delete)
            {
                DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idgTemplate) as IIngredientTemplate);
                DisposeContextMenu(menuEvent);
                return;
            }
            else if (menuEvent.MenuUID.StartsWith("IngredientTmplItmDtlMenuID"))
            { 
                // default handling of open card in matrix
                Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_1").Activate();
            }

        }
    }
}
