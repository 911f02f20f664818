/*
 * Handles menu clicks on the item property group form. Before a click with menu ID "1281" or
 * "1282", it stores the current form. After a click, add and delete actions from the matrix
 * context menu go to MatrixContextMenuManager. Each of these builds a new item property group
 * document through UdoFactoryClass, changes the row, disposes of the context menu and returns. For
 * the same two menu IDs, focus then moves to "grpCodTbx" on the stored form, so the before handler
 * must run first for that form to be set.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    [Log]
    internal class ItemPropertyGroupContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Only these two menu IDs store the form, and the after handler reads it back only
                // for the same two IDs.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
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
                // Add and Delete are tested before the menu ID check and each returns early, so a
                // click classified as either never reaches the focus step.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // A new document object is created for every row change instead of being kept
                    // between clicks.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    return;
                }
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    return;
                }
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    FormTools.SetFocusOnEditTextItem(mForm, "grpCodTbx");
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
