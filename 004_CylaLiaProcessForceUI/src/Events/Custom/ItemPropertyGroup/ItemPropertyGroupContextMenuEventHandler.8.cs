/*
 * Handles menu clicks for item property group forms. Add and delete actions from the matrix
 * context menu go to MatrixContextMenuManager together with a new item property group document,
 * and the context menu is then disposed. For menu UIDs 1281 and 1282, the before-event stores the
 * current form in mForm. The after-event then puts focus on that form's grpCodTbx edit text. The
 * focus step therefore relies on OnMenuClickBefore having run first for the same click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Only these two menu UIDs capture the form; any other click leaves mForm as it
                // was.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = (Form)menuEvent.CurrentForm;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // The factory creates a new, empty document on every add click; because of the
                    // as cast, a result that is not IItemPropertyGroup is passed on as null.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // mForm is the form stored by OnMenuClickBefore for this menu UID.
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
