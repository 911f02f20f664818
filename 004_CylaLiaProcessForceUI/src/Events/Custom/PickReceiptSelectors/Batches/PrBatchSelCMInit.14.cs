/*
 * Adds a temporary delete-row entry to the right-click menu of the batch grid on the
 * batch-selection form. Before the menu opens, a right-click on grdBatches adds the entry under
 * menu "1280" and stores the clicked row. After the right-click, the entry is removed again, so it
 * exists only while that menu is shown. The static fields are shared with PrBatchSelCMEHandler,
 * which matches the UID and reads the stored row.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        /// <summary>
        /// Unique ID of the added entry; the click handler compares menu UIDs against it.
        /// </summary>
        public static string delMenuUid = "DelRow";
        /// <summary>
        /// Row of the last right-click on grdBatches, or -1 when none is pending.
        /// </summary>
        public static int mxtMenuPosition = -1;

        #region OnRightClickBefore
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptBatchS")
                {
                    var form = eventInfo.CurrentForm;

                    // Parent menu that receives the entry here and loses it in OnRightClickAfter.
                    var mainMenuItem = ConnectionHolder.Application.Menus.Item("1280");

                    MenuCreationParams menu = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                    if (eventInfo.ItemUID == "grdBatches")
                    {
                        // The Exists check stops a duplicate UID from being added; when the entry
                        // already exists, the stored row is also left unchanged.
                        if (!mainMenuItem.SubMenus.Exists(delMenuUid))
                        {
                            menu.Type = BoMenuType.mt_STRING;
                            menu.UniqueID = delMenuUid;
                            menu.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                            // Places the entry after the existing sub-menus, for example position
                            // 7 when there are 5.
                            menu.Position = mainMenuItem.SubMenus.Count + 2;
                            menu.Enabled = true;
                            mainMenuItem.SubMenus.AddEx(menu);
                            mxtMenuPosition = eventInfo.Row;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        #endregion

        #region  OnRightClickAfter
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptBatchS")
                {
                    var mainMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                    // The entry is removed only if it was added, so right-clicks outside the grid
                    // do nothing here.
                    if (mainMenuItem.SubMenus.Exists(delMenuUid))
                    {
                        mainMenuItem.SubMenus.RemoveEx(delMenuUid);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        #endregion
    }
}
