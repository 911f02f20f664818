/*
 * Reacts to menu clicks on the item property group form, which the attribute ties to the same form
 * type that the right-click initializer checks. Before a find or add mode menu (1281 or 1282)
 * runs, it stores the active form in mForm. After a click, matrix context menu Add or Delete
 * clicks are passed to MatrixContextMenuManager along with a new item property group document, and
 * the context menu is then disposed. After find or add mode, focus moves to the group code field
 * on the stored form.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupContextMenuEventHandler : ApplicationContextMenuEvent
    {
      
        /// <summary>
        /// Stores the form during the before phase so that OnMenuClickAfter can focus a field on it
        /// once the mode switch has completed.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") // Find or add mode
                {
                   mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // MatrixContextMenuManager decides whether the click came from its Add or Delete
                // entry, and each branch disposes the context menu once its row operation is done.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if(MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==  MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Uses the form captured in OnMenuClickBefore rather than reading it again
                    // from the after event.
                    FormTools.SetFocusOnEditTextItem(mForm, "grpCodTbx");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
