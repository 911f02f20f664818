/*
 * Adds a delete-row entry under menu "1280" when the user right-clicks the batches grid on the
 * batch selection form. The entry is removed again in the after-right-click step. The
 * right-clicked row goes into a static field that PrBatchSelCMEHandler reads to pick the row to
 * delete and then resets.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ContextMenu;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using Matrix = SAPbouiCOM.Matrix;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    using Core.Connection;
    using CylaLia.Core;
    using CylaLia.Core.UI.Forms;

    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PrBatchSelCMInit : ApplicationRightClickEvent
    {

        #region Members

        /// <summary>
        /// PrBatchSelCMEHandler compares the clicked MenuUID against this value, so both classes
        /// must use the same UID.
        /// </summary>
        public static readonly string delMenuUid = "DelRow";
        /// <summary>
        /// Grid row captured at right-click, with -1 meaning no row is recorded; it is shared
        /// across instances because it is static.
        /// </summary>
        internal static int mxtMenuPosition = -1;
        #endregion

        public PrBatchSelCMInit() : base()
        {
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

            if (formTypeEx == "DORBEFEN_PReceiptBatchS")
            {
                var form = eventInfo.CurrentForm;

                var menuCtr = ConnectionHolder.Application.Menus.Item("1280");
                var cpm = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                if (eventInfo.ItemUID == "grdBatches"  )
                {
                    // The entry is added only when absent, which prevents duplicates on repeated
                    // right-clicks. The row is recorded only in that branch, so if the entry
                    // already exists the earlier position stays.
                    if(!menuCtr.SubMenus.Exists(delMenuUid))
                    {
                        cpm.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                        cpm.UniqueID = delMenuUid;
                        cpm.String = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                        // Places the entry past the existing submenus; for example, with 5
                        // submenus the position becomes 7.
                        cpm.Position = menuCtr.SubMenus.Count + 2;
                        cpm.Enabled = true;
                        menuCtr.SubMenus.AddEx(cpm);

                        mxtMenuPosition = eventInfo.Row;
                    }

                   
                }

               


            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptBatchS")
            {
               
                var menuCtr = ConnectionHolder.Application.Menus.Item("1280");
                // The Exists check limits RemoveEx to cases where the entry is present, such as
                // when the click was on the grid.
                if (menuCtr.SubMenus.Exists(delMenuUid))
                {
                    menuCtr.SubMenus.RemoveEx(delMenuUid);
                }
            }
        }
    }
}
