/*
 * Handles menu clicks on the resource property form. Before a 1281 or 1282 click it stores the
 * current form in mForm. After a click it first checks for the matrix add-row and delete
 * context-menu choices and hands each to MatrixContextMenuManager with a new resource property
 * document, then disposes that menu. Only when neither applies does it move focus to rscCodBox on
 * the stored form. The after step reads the form saved by the before step, so the two callbacks
 * share state and must run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Collections;
using IResourceProperty = CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty;
using CylaLia.ProcessForce.API.UI.Tools;
using static CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form is kept in a field because OnMenuClickAfter focuses this stored form
                // rather than reading menuEvent again.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            MatrixContextMenuManager.ContextMenuEventType type = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
            if (type == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                // The document is created with an empty key and passed to the manager, which
                // performs the row change. The return skips the focus step at the end.
                MatrixContextMenuManager.AddRow(menuEvent, CreateDocument(string.Empty, ObjectTypes.UDO_T_ORHP) as IResourceProperty);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                return;
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, CreateDocument(string.Empty, ObjectTypes.UDO_T_ORHP) as IResourceProperty);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                return;
            }
            // Reached only when the click was neither the add-row nor the delete context-menu
            // choice.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "rscCodBox");
            }
        }
    }
}
