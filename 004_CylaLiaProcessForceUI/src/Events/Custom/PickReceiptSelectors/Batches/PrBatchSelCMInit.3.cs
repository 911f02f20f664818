/*
 * Adds a temporary delete entry under menu "1280" when the user right-clicks grdBatches on the
 * DORBEFEN_PReceiptBatchS form, and removes it once the right-click is handled. The clicked row
 * goes into the static mxtMenuPosition, which PrBatchSelCMEHandler reads to delete that row and
 * then resets. delMenuUid is the ID both classes match on.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        internal static string delMenuUid = "DelRow";
        /// <summary>
        /// -1 means no row is recorded; it is set only when the delete entry is added.
        /// </summary>
        public static int mxtMenuPosition = -1;

        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptBatchS")
                {
                    var SAPForm = eventInfo.CurrentForm;
                    var menu = ConnectionHolder.Application.Menus.Item("1280");
                    var menuParams = (SAPbouiCOM.MenuCreationParams)ConnectionHolder.Application.CreateObject(
                        SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams);

                    // Checking Exists stops a second entry with the same ID from being added.
                    if (eventInfo.ItemUID == "grdBatches" && !menu.SubMenus.Exists(delMenuUid))
                    {
                        menuParams.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                        menuParams.UniqueID = delMenuUid;
                        menuParams.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                        // With three submenus, for example, the entry goes at position 5.
                        menuParams.Position = menu.SubMenus.Count + 2;
                        menuParams.Enabled = true;
                        menu.SubMenus.AddEx(menuParams);
                        // The row is only recorded when the entry is added here, so if it already
                        // existed the earlier value stays.
                        mxtMenuPosition = eventInfo.Row;
                    }
                }
            }
            catch (Exception) { throw; }
        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptBatchS")
                {
                    var menu = ConnectionHolder.Application.Menus.Item("1280");
                    // Removing it here means the next right-click adds it again, and right-clicks
                    // elsewhere on the form do not show it.
                    if (menu.SubMenus.Exists(delMenuUid))
                        menu.SubMenus.RemoveEx(delMenuUid);
                }
            }
            catch (Exception) { throw; }
        }
    }
}
