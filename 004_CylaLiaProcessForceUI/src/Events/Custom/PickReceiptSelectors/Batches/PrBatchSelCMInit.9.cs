/*
 * Adds a temporary delete-row entry to a context menu on the batch selection form and records
 * which grid row was right-clicked. Before the right-click is handled, the entry is added under
 * menu "1280" if the click lands on the grdBatches grid. After the right-click, the entry is
 * removed again. PrBatchSelCMEHandler reads the shared delMenuUid and mxtMenuPosition statics when
 * the entry is chosen.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.Connection;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors;
    using SAPbouiCOM;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        internal static string delMenuUid = "DelRow";
        /// <summary>
        /// A value of -1 means no row is recorded. It is set by a grid right-click and reset after
        /// every menu click.
        /// </summary>
        internal static int mxtMenuPosition = -1;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptBatchS")
                {
                    Form form = eventInfo.CurrentForm;
                    MenuItem currentMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                    MenuCreationParams creation = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                    if (eventInfo.ItemUID == "grdBatches")
                    {
                        if (!currentMenuItem.SubMenus.Exists(delMenuUid))
                        {
                            creation.Type = BoMenuType.mt_STRING;
                            creation.UniqueID = delMenuUid;
                            creation.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                            // Places the entry after the existing sub-menus, so with 5 sub-menus
                            // it gets position 7.
                            creation.Position = currentMenuItem.SubMenus.Count + 2;
                            creation.Enabled = true;
                            currentMenuItem.SubMenus.AddEx((MenuCreationParams)creation);
                            // The row is recorded only when the entry is newly added, so a
                            // right-click while the entry already exists keeps the older row.
                            mxtMenuPosition = eventInfo.Row;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptBatchS")
                {
                    MenuItem currentMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                    // Removing the entry here means the next grid right-click adds it again and
                    // captures that click's row.
                    if (currentMenuItem.SubMenus.Exists(delMenuUid))
                        currentMenuItem.SubMenus.RemoveEx(delMenuUid);

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
