/*
 * Reacts to menu clicks on the item property group form. A context-menu Add or Delete is passed to
 * MatrixContextMenuManager together with a new item property group document from the factory, and
 * the context menu is then disposed. For menu UIDs 1281 and 1282, the before-click handler stores
 * the current form in mForm, and the after-click handler uses that stored form to focus the
 * "grpCodTbx" edit text. The before handler must therefore run first for the same click.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    using System;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
    using CylaLia.ProcessForce.UI.Events.Helpers;

    using PostSharp.Patterns.Diagnostics;

    [Log(AttributePriority = 101)]
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The form is captured before the click is processed so the after-click handler
                // still has it to focus a field.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Add and Delete are checked before the menu UIDs, so a context-menu action never
                // reaches the focus branch.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // The as-cast gives null rather than throwing if the factory returns a
                    // document that is not an IItemPropertyGroup.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_ItemPropertyGroup) as IItemPropertyGroup);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_ItemPropertyGroup) as IItemPropertyGroup);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {                    
                     // mForm holds whatever form was stored last, so a click with no matching
                     // before-event would focus a field on an older form.
                     API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "grpCodTbx");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
