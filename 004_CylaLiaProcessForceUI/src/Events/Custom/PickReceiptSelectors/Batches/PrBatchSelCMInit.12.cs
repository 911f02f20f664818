/*
 * Adds a DelRow entry under application menu "1280" when the user right-clicks the grdBatches item
 * on the DORBEFEN_PReceiptBatchS form, and stores the clicked row in the static mxtMenuPosition.
 * The after-phase of the right-click removes the entry again. PrBatchSelCMEHandler reads
 * delMenuUid and mxtMenuPosition to run the delete, then resets the row.
 */
using CylaLia.Core.UI.Events;

using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Batches
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PReceiptBatchS")]
    internal class PrBatchSelCMInit : ApplicationRightClickEvent
    {
        /// <summary>
        /// PrBatchSelCMEHandler compares clicked menu IDs against this value to recognise the
        /// delete entry.
        /// </summary>
        public static string delMenuUid = "DelRow";
        /// <summary>
        /// Holds the grdBatches row captured at right-click, with -1 meaning none. It is set only
        /// when the entry is added.
        /// </summary>
        public static int mxtMenuPosition = -1;
        public PrBatchSelCMInit()
        {
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_PReceiptBatchS")
                {
                    Form currentForm = eventInfo.CurrentForm;
                    MenuItem menu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                    var oCreationPackage = ((MenuCreationParams)(CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams)));
                    // The Exists check keeps a second entry with the same unique ID from being
                    // added. When the entry already exists, the stored row is not updated either.
                    if (eventInfo.ItemUID == "grdBatches" && !menu.SubMenus.Exists(delMenuUid))
                    {
                        oCreationPackage.Type = BoMenuType.mt_STRING;
                        oCreationPackage.UniqueID = delMenuUid;
                        oCreationPackage.String = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MatrixContextMenuDel");
                        // Places the entry after the current submenus; for example, with 5
                        // submenus the position is 7.
                        oCreationPackage.Position = menu.SubMenus.Count + 2;
                        oCreationPackage.Enabled = true;
                        menu.SubMenus.AddEx(oCreationPackage);
                        mxtMenuPosition = eventInfo.Row;
                    }
                }
            }
            catch (Exception e)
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
                    var menu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");

                    // This is guarded because right-clicks outside grdBatches never add the entry.
                    if (menu.SubMenus.Exists(delMenuUid))
                    {
                        menu.SubMenus.RemoveEx(delMenuUid);
                    }
                }
            }
            catch (Exception e)
            {
                
                throw;
            }
           
        }

        static PrBatchSelCMInit()
        {
            delMenuUid = "DelRow";
            mxtMenuPosition = -1;
        }
    }
}
