/*
 * Handles menu clicks on the DORBEFEN_ResourceProp form. Before a click with menu UID 1281 or 1282
 * it remembers the current form. After the click it adds or deletes a matrix row through
 * MatrixContextMenuManager, or, for those two UIDs, moves focus to the rscCodBox edit text. The
 * after handler relies on the form stored by the before handler.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal class ResourcePropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" ||
                    menuEvent.MenuUID == "1282")
                {
                    // Only these two UIDs store the form; other clicks leave mForm unchanged, so
                    // it may still hold a form from an earlier click.
                    this.mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                    MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // A new ResourceProperty document from the factory is passed along with the
                    // event; the as-cast yields null if the factory returns something that is not
                    // IResourceProperty.
                    MatrixContextMenuManager.AddRow(menuEvent,
                                                    UdoFactoryClass.CreateDocument(string.Empty,
                                                                                   API.Core.ObjectTypes.ResourceProperty) as API.Documents.ResourceProperty.IResourceProperty);
                    // The context menu is disposed and the method returns, so an Add click never
                    // reaches the focus step below.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    return;
                }

                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                    MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    // Delete mirrors Add with its own fresh ResourceProperty document, then
                    // disposes the menu and returns as well.
                    MatrixContextMenuManager.DeleteRow(menuEvent,
                                                       UdoFactoryClass.CreateDocument(string.Empty,
                                                                                      API.Core.ObjectTypes.ResourceProperty) as API.Documents.ResourceProperty.IResourceProperty);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    return;
                }

                if (menuEvent.MenuUID == "1281" ||
                    menuEvent.MenuUID == "1282")
                {
                    // Reached only when the click was neither a matrix Add nor a Delete, using the
                    // form kept by OnMenuClickBefore.
                    FormTools.SetFocusOnEditTextItem(this.mForm, "rscCodBox");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
