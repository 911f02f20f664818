/*
 * Reacts to menu clicks on the item property group form. Before a click on menu 1281 or 1282 it
 * remembers the current form. After a click it adds or deletes a matrix row through
 * MatrixContextMenuManager, or moves focus to the group code field of the remembered form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers;

    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Kept in mForm so OnMenuClickAfter can focus this form after the menu action
                    // has run; for other menus mForm keeps its earlier value.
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
                // Add and Delete are tested before the 1281/1282 check, so a click the manager
                // classifies as either never reaches the focus step.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // Each click creates a new empty ItemPropertyGroup document and hands it to
                    // the manager to insert the row, then the context menu is disposed.
                    MatrixContextMenuManager.AddRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPropertyGroup) as CylaLia.ProcessForce.API.Documents.ItemPropertyGroup.IItemPropertyGroup);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPropertyGroup) as CylaLia.ProcessForce.API.Documents.ItemPropertyGroup.IItemPropertyGroup);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Uses the form captured in OnMenuClickBefore for the same menu.
                    CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "grpCodTbx");
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
