/*
 * Handles menu clicks on the resource property form: it adds or deletes matrix rows through the
 * shared matrix context-menu helper and, for menu IDs 1281 and 1282, moves focus to the resource
 * code field. The before-click handler stores the current form in mForm, and the after-click
 * handler reads it back, so the after step for those IDs relies on the before step having run
 * first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Addon;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SapBusinessOne = SAPbobsCOM;
using SapBusinessOneUi = SAPbouiCOM;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    [Log(AttributeExclude = true)]
    [ExtremeLog(AttributeTargetTypes = "CylaLia.ProcessForce.*")]
    class ResourcePropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Only these two menu IDs capture the form; any other click leaves mForm unchanged.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref global::CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // A new resource property document with an empty key is created on every click and
                // passed to the helper along with the event.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceProperties) as IResourceProperty);
                // The context menu is disposed only after the row change has been made.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                // Delete follows the same path as Add: a new empty-key document goes to the
                // helper, then the menu is disposed.
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceProperties) as IResourceProperty);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // This uses the form saved in OnMenuClickBefore, not menuEvent.CurrentForm.
                FormTools.SetFocusOnEditTextItem(mForm, "rscCodBox");
            }
        }
    }
}
