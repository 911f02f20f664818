/*
 * Adds a delete-row entry to a context menu when the batches grid on the batch-selection form is
 * right-clicked, and removes that entry once the right-click has been handled. The clicked row is
 * kept in a shared static field so that the menu-click handler can delete that row later. That
 * handler resets the field to -1 afterwards.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

using SCG.PostSharp;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent(PickReceiptHelper.FORM_TYPE_PR_SELB)]
    internal class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        #region Static Fields
  
        public static string delMenuUid = "DelRow";
        /// <summary>
        /// Row chosen for deletion, or -1 when no deletion is pending.
        /// </summary>
        public static int mxtMenuPosition = -1;

        #endregion
        #region Public Methods and Operators

        [Diagnose]
        [ApplyPFLogger]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == PickReceiptHelper.FORM_TYPE_PR_SELB)
            {
                var form = eventInfo.CurrentForm;
                MenuItem menu = ConnectionHolder.Application.Menus.Item("1280");
                MenuCreationParams oCreationPackage = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                if (eventInfo.ItemUID == "grdBatches")
                {
                    // The entry is added only if it is not already present, and the row is stored
                    // only in that case.
                    if (!menu.SubMenus.Exists(delMenuUid))
                    {
                        oCreationPackage.Type = BoMenuType.mt_STRING;
                        oCreationPackage.UniqueID = delMenuUid;
                        oCreationPackage.String =
                            Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                        // Places the entry after the existing submenus; with 3 submenus, its
                        // position is 5.
                        oCreationPackage.Position = menu.SubMenus.Count + 2;
                        oCreationPackage.Enabled = true;
                        menu.SubMenus.AddEx(oCreationPackage);
                        mxtMenuPosition = eventInfo.Row;
                    }
                }
            }
        }

        [Diagnose]
        [ApplyPFLogger]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == PickReceiptHelper.FORM_TYPE_PR_SELB)
            {
                MenuItem menu = ConnectionHolder.Application.Menus.Item("1280");
                // The entry exists only for the duration of one right-click. The Exists check
                // skips removal when nothing was added, for example after a right-click on some
                // other item.
                if (menu.SubMenus.Exists(delMenuUid))
                    menu.SubMenus.RemoveEx(delMenuUid);
            }
        }
        #endregion
    }
}
