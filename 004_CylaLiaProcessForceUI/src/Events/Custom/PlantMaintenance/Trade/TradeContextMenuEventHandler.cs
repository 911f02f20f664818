/*
 * Handles clicks on the Trade form after the menu action has run. A Duplicate click copies the
 * form's Trade data into a new Trade document and writes it back to the form. Clicks on a grid's
 * add or delete row entry are passed to MatrixContextMenuManager with a new Trade document. The
 * form's COM reference is released when handling ends.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.InventoryDocuments;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    internal class TradeContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Left empty, so this handler does nothing before the menu action runs.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
           
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                if (menuEvent.MenuUID == "Duplicate")
                {
                    try
                    {
                        // Freezing stops the form redrawing while it is read, switched and
                        // refilled; the finally block unfreezes it even if a step throws.
                        form.Freeze(true);
                        ITrade trade = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                        ((object)trade as UIUDOBean).LoadFromForm(form, true);
                        // The Trade data is read from the form before the mode change and menu
                        // activation, and is written back only after them.
                        form.Mode = BoFormMode.fm_OK_MODE;
                        CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1282").Activate();
                        ((object)trade as UIUDOBean).LoadToFormWithDuplicate(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                // The row add and delete steps act on a click of a grid's add or delete row entry.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                    MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // The row is added with a new Trade document, and the context menu is disposed
                    // afterwards.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.Trade));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                         MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    // Delete follows the same order as add: a new Trade document for the row step,
                    // then the context menu is disposed.
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.Trade));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            finally
            {
                // This runs even if a step above throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
