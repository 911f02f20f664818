/*
 * Handles menu clicks on the resource-property form named in the attribute. Before a click with
 * menu ID 1281 or 1282 it keeps the current form in mForm, and after that click it puts focus on
 * that form's "rscCodBox" edit text. After a click, the Add and Delete events of the matrix
 * context menu go to MatrixContextMenuManager with a new resource-property document, and the
 * context menu is then disposed. The focus step relies on the before handler having stored the
 * form for the same click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal class ResourcePropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Add and Delete are tested before the menu IDs, so a click classed as either one
            // never reaches the focus step.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // The factory is called with an empty key, and the `as` cast yields null if the
                // created document is not an IResourceProperty.
                MatrixContextMenuManager.AddRow(menuEvent,
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ucResorceProperty) as IResourceProperty);
                // The context menu is disposed only after the row change.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent,
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ucResorceProperty) as IResourceProperty);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // mForm is the form captured in OnMenuClickBefore.
                FormTools.SetFocusOnEditTextItem(mForm, "rscCodBox");
            }
        }

    }
}
