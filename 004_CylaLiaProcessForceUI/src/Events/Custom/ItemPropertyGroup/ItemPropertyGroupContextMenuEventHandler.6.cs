/*
 * Routes menu clicks on item property group forms. Before UIDs 1281 or 1282 run, the current form
 * is saved in mForm, and after they run, focus moves to that form's grpCodTbx field. Matrix
 * add-row and delete clicks go to MatrixContextMenuManager with a new item property group
 * document.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    /// <summary>
    /// Handles menu clicks only for forms of type DORBEFEN_ItemPrpGrp; the row actions themselves come
    /// from the right-click menu built by ItemPropertyGroupContextMenuInitializer.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Runs before the menu action, so mForm holds the form that the after-handler later
        /// focuses; other UIDs leave mForm as it was.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                { mForm = menuEvent.CurrentForm; }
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
                // Row actions are checked before the UID branch, so a click classified as AddRow
                // or Delete never reaches the focus step.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
                {
                    // The document is created from an empty key and cast with as, so a factory
                    // result of another type reaches AddRow as null.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Item_PropertyGroup) as IItemPropertyGroup);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Item_PropertyGroup) as IItemPropertyGroup);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                { FormTools.SetFocusOnEditTextItem(mForm, "grpCodTbx"); }
            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged, keeping their stack trace for the event
                // caller.
                throw;
            }
        }
    }
}
