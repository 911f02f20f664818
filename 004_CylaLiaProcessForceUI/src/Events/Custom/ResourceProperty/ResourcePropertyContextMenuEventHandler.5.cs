/*
 * Handles menu clicks on the form registered as "DORBEFEN_ResourceProp". Before a click on menu
 * 1281 or 1282, it stores the current form in mForm. After a click, it first asks
 * MatrixContextMenuManager whether the event is an add-row or delete-row action and, if so, runs
 * it with a new resource property document. Otherwise, for 1281 or 1282, it sets focus on the
 * "rscCodBox" edit text of the stored form. That means the before handler must run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The form is kept here because the after handler's focus step uses mForm, not the
                // event's form.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") { mForm = menuEvent.CurrentForm; }

            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Add and delete are tested before the menu IDs, so they take precedence if both
                // match.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                {
                    // The factory is called with an empty key to get a resource property document,
                    // which AddRow receives together with the event.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceProperty) as IResourceProperty);

                    // The context menu is disposed only after its row action has run.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceProperty) as IResourceProperty);

                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                { FormTools.SetFocusOnEditTextItem(mForm, "rscCodBox"); }

            }
            catch (Exception e)
            {

                throw;
            }
        }
    }
}
