/*
 * Reacts to menu clicks on the resource property form. Before a click with menu ID 1281 or 1282 it
 * stores the current form in mForm. After a click, it adds or deletes a matrix row through
 * MatrixContextMenuManager using a fresh resource property document and then disposes the context
 * menu; for the same two IDs it instead moves focus to the rscCodBox edit text on the stored form.
 * The after-click focus step needs the before-click handler to have set mForm.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    /// <summary>
    /// Handles menu clicks for the resource property form, whose form type is DORBEFEN_ResourceProp.
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore( ref PMenuEvent menuEvent,  bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The form is kept so OnMenuClickAfter can focus an item on it, and is stored
                    // only for the two IDs the after-handler tests.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter( ref PMenuEvent menuEvent,  bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
            try
            {
                // Add and Delete are checked before the menu-ID branch, and only one branch runs
                // per click.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // The factory is called with an empty string to make a new resource property
                    // document; the "as" cast gives null if the result is not an
                    // IResourceProperty.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty);
                    // The context menu is disposed only after the row has been added.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // This uses the form saved in OnMenuClickBefore, not menuEvent.CurrentForm.
                    API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "rscCodBox");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
