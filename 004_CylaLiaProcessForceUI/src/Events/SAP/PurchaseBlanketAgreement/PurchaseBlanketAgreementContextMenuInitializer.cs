/*
 * Adds a context-menu entry when a matrix row on the blanket purchase agreement form is
 * right-clicked, and removes it again afterwards. OnRightClickBefore records the clicked row in
 * the static RowNo and adds the entry under menu "1280". OnRightClickAfter removes the entry, so
 * it exists only for the duration of that one right-click.
 * PurchaseBlanketAgreementContextMenuEventHandler later reads RowNo when the entry is chosen.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.PurchaseBlanketAgreement
{
    [EnableEvent("1250000102")]
    public class PurchaseBlanketAgreementContextMenuInitializer : ApplicationRightClickEvent
    {
        // The client's form type, its item matrix, the menu entry the click handler answers, and the
        // row of the last right-click (read by the click handler).
        private const string FormType = "1250000102";
        private const string ItemsMatrixUID = "38";
        public const string ShowMRPRelationMap = "shwMRLM";
        public static int RowNo;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Only OK mode qualifies, where the form shows a stored, unchanged record that the
            // number, series and partner lookup can find.
            if (formTypeEx == FormType && eventInfo.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
             // RowNo is updated for any right-click on this form in OK mode, even outside the
             // matrix, before the item check.
             RowNo = eventInfo.Row;
                if (eventInfo.ItemUID == ItemsMatrixUID && RowNo > 0)
                {
                    var menu = ConnectionHolder.Application.Menus.Item("1280");
                    var oMenuPackage = ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams) as SAPbouiCOM.MenuCreationParams;
                    oMenuPackage.UniqueID = ShowMRPRelationMap;
                    // Appends the entry after the existing sub-menus; with 5 present it takes
                    // position 6.
                    oMenuPackage.Position = menu.SubMenus.Count + 1;
                    oMenuPackage.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                    oMenuPackage.String = Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                    oMenuPackage.Enabled = true;
                    menu.SubMenus.AddEx(oMenuPackage);
                }
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormType)
            {
                var currentForm = eventInfo.CurrentForm;
                var menu = ConnectionHolder.Application.Menus.Item("1280");
                try
                {
                    // The entry is not added on every right-click (wrong mode, other item or
                    // header row), so its existence is checked before removal.
                    if (menu.SubMenus.Exists(ShowMRPRelationMap))
                        menu.SubMenus.RemoveEx(ShowMRPRelationMap);
                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }
        }
    }
}
