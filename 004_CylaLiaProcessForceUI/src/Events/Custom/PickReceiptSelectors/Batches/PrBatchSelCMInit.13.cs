/*
 * Adds a delete-row entry under menu "1280" when the batch selector form's grid is right-clicked,
 * and removes that entry again in the after-phase of the right-click. The clicked row goes into a
 * shared static field, which PrBatchSelCMEHandler reads when the entry is chosen and resets
 * afterwards.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        public static string delMenuUid = "DelRow";

        /// <summary>
        /// -1 means no row is recorded. It is only set when the entry is added, so right-clicking
        /// elsewhere leaves any earlier value.
        /// </summary>
        public static int mxtMenuPosition = -1;

        public PrBatchSelCMInit() { }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptBatchS")
            {
                var oForm = eventInfo.CurrentForm;
                var newItem1280 = ConnectionHolder.Application.Menus.Item("1280");
                MenuCreationParams oCreationPackage = (MenuCreationParams)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                // The Exists check keeps a second entry with the same unique ID from being added.
                if (eventInfo.ItemUID == "grdBatches"
                    && !newItem1280.SubMenus.Exists(delMenuUid))
                {
                    oCreationPackage.Type = BoMenuType.mt_STRING;
                    oCreationPackage.UniqueID = delMenuUid;
                    oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                    // The entry is placed two past the current submenu count, so 5 existing
                    // entries give position 7.
                    oCreationPackage.Position = newItem1280.SubMenus.Count + 2;
                    oCreationPackage.Enabled = true;
                    newItem1280.SubMenus.AddEx(oCreationPackage);
                    mxtMenuPosition = eventInfo.Row;
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PReceiptBatchS")
            {
                MenuItem newItem1280 = ConnectionHolder.Application.Menus.Item("1280");
                // The entry is removed after every right-click on this form, so it is rebuilt each
                // time the grid is right-clicked.
                if (newItem1280.SubMenus.Exists(delMenuUid))
                {
                    newItem1280.SubMenus.RemoveEx(delMenuUid);
                }
            }
        }
    }
}
