/*
 * Handles menu clicks on the DORBEFEN_ItemPrpGrp form. It remembers the form before menu 1281 or
 * 1282 runs and moves focus to the group code box afterwards. Add and Delete choices from the
 * matrix context menu are passed to MatrixContextMenuManager with a new item property group
 * document, and the menu is then disposed.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers.Context;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    [Log(IsEnabled = BooleanDefault.OnDebug)]
    class ItemPropertyGroupContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The form is captured before the menu command runs so that OnMenuClickAfter can use
            // the same form when it sets focus.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Add and Delete are checked before the raw menu UIDs, so a click the manager reports
            // as Add or Delete never reaches the focus branch.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // A fresh empty document is created for each click and handed to the manager as
                // the row target.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OGRP) as IItemPropertyGroup);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                // Delete mirrors Add, with its own newly created document.
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OGRP) as IItemPropertyGroup);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // This relies on mForm having been set in OnMenuClickBefore for the same menu UID.
                FormTools.SetFocusOnEditTextItem(mForm, "grpCodTbx");
            }
        }
    }
}
