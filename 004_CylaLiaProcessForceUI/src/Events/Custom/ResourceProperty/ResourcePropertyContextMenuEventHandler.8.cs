/*
 * Handles menu clicks on the DORBEFEN_ResourceProp form. Before menu 1281 or 1282 runs, it stores
 * the current form in mForm. After a click, it adds or deletes a grid row through
 * MatrixContextMenuManager using a new, empty resource property document. For 1281 or 1282 it
 * instead moves focus to the rscCodBox edit text on the stored form, so OnMenuClickBefore must run
 * before OnMenuClickAfter for those menus.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    /// <summary>
    /// Handles menu clicks raised on the DORBEFEN_ResourceProp form, covering grid row add and delete
    /// plus the standard menus "1281" and "1282".
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        [extreeme]
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

		[extreeme]
		public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Add and Delete are checked before the menu ID, so a click that counts as Add or
            // Delete never reaches the focus step.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                MatrixContextMenuManager.AddRow(menuEvent,
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty);
                // After either row change, the context menu is disposed so it is not left over for
                // the next right-click.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent,
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // This uses the form captured in OnMenuClickBefore rather than
                    // menuEvent.CurrentForm.
                    API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "rscCodBox");
                }

            }
        }
    }
}
