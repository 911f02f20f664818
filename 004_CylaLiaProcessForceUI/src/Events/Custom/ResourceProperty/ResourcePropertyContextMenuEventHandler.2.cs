/*
 * Handles menu clicks on the resource property form. Before the click, for menu IDs "1281" and
 * "1282", it saves the current form in mForm. After the click, it first checks whether the event
 * is a matrix context menu Add or Delete. If so, it changes the row through the matrix helper
 * using a newly created resource property document, then disposes the menu. Otherwise, for the
 * same two IDs, it puts focus on the rscCodBox field of the form saved earlier.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ResourceProp")]
    internal class ResourcePropertyContextMenuEventHandler:ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The after-click handler reads the form from this field, so it must be set
                    // here.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The Add and Delete cases are checked before the menu IDs, so a matrix row action
                // never also moves the focus.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // A new, empty resource property document with an empty key is passed to the
                    // helper for the row change.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_RESRPT) as API.Documents.ResourceProperty.IResourceProperty);
                    // The context menu is disposed only after the row has been added.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==  MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_RESRPT) as API.Documents.ResourceProperty.IResourceProperty);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // This uses the form saved in the before-click handler. If that handler did
                    // not run for this click, mForm still holds an earlier form.
                    FormTools.SetFocusOnEditTextItem(mForm, "rscCodBox");
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
