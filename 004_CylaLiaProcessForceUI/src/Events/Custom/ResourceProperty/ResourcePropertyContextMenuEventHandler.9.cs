/*
 * Handles menu clicks on the resource property form: it turns matrix context-menu Add and Delete
 * choices into row changes and moves focus after menus 1281 or 1282. The before-click handler
 * stores the current form in mForm for those two menu IDs, and the after-click handler reads it
 * later, so the before pass must run first. Add and Delete are applied through
 * MatrixContextMenuManager with a fresh resource property document, and the context menu is
 * disposed afterwards.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    /// <summary>
    /// Uses the same form type string as ResourcePropertyContextMenuInitializer.
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceProp")]
    [Log]
    internal class ResourcePropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // The document is created with an empty key and is passed only as the typed
                    // target for the row change. The as-cast yields null if the factory returns
                    // another type.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Relies on mForm having been set in OnMenuClickBefore. The Add and Delete
                    // checks come first, so this branch runs only when the event is neither.
                    FormTools.SetFocusOnEditTextItem(mForm, "rscCodBox");
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
