/*
 * Adds the "shwMRLM" entry to menu 1280 while a right-click on form type 540000988 is in progress,
 * and removes it again afterwards. Before the click, in OK mode only, it stores the clicked row in
 * the static RowNo, which PurchaseQuotationContextMenuEventHandler later reads. The entry itself
 * is added only for a right-click on matrix 38 with a row above zero.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.SAP.PurchaseQuotation
{
    [EnableEvent("540000988")]
    public partial class PurchaseQuotationContextMenuInitializer : ApplicationRightClickEvent
    {
        // The client's form type, its item matrix, the menu entry the click handler answers, and the
        // row of the last right-click (read by the click handler).
        private const string FormType = "540000988";
        private const string ItemsMatrixUID = "38";
        public const string ShowMRPRelationMap = "shwMRLM";
        public static int RowNo;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormType && eventInfo.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
            {
                // RowNo is updated on any OK-mode right-click on this form, including clicks
                // outside matrix 38.
                RowNo = eventInfo.Row;
                if (eventInfo.ItemUID == ItemsMatrixUID && RowNo > 0)
                {
                    var menu = ConnectionHolder.Application.Menus.Item("1280");
                    var ctMenu = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                    ctMenu.UniqueID = ShowMRPRelationMap;
                    // Placing the entry at the submenu count plus one appends it after the
                    // existing entries, e.g. position 6 when five exist.
                    ctMenu.Position = menu.SubMenus.Count + 1;
                    ctMenu.Type = BoMenuType.mt_STRING;
                    ctMenu.String = Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                    ctMenu.Enabled = true;
                    menu.SubMenus.AddEx(ctMenu);
                }
            }
        }
        /// <summary>
        /// Removes the entry for this form type in any mode; the Exists check skips removal when
        /// the before-phase added nothing.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormType)
            {
                var currentForm = eventInfo.CurrentForm;
                var menu = ConnectionHolder.Application.Menus.Item("1280");
                try
                {
                    if (menu.SubMenus.Exists(ShowMRPRelationMap))
                    {
                        menu.SubMenus.RemoveEx(ShowMRPRelationMap);
                    }
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
