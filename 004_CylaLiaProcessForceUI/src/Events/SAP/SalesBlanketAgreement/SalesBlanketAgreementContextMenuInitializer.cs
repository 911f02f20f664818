/*
 * Adds a translated context-menu entry under menu "1280" when a row of the items matrix is
 * right-clicked on a matching form in OK mode, and removes it after the right-click. RowNo is set
 * on every right-click on a matching OK-mode form, not only on matrix clicks. The after handler
 * checks only the form type, so the entry is cleared in any mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesBlanketAgreement
{
    [EnableEvent("1250000100")]
    public class SalesBlanketAgreementContextMenuInitializer: ApplicationRightClickEvent
    {
        public SalesBlanketAgreementContextMenuInitializer()
        {

        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Forms in any mode other than OK get no entry.
            if (formTypeEx == FormType && eventInfo.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
            {
                RowNo = eventInfo.Row;
                // Only clicks on the items matrix with a row number above zero add the entry.
                if (eventInfo.ItemUID == ItemsMatrixUID && RowNo > 0) { 
                    MenuItem bomMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                    MenuCreationParams menuCreationParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;

                    menuCreationParams.UniqueID = ShowMRPRelationMap;
                    // Count + 1 puts the entry after all existing submenus, so with 4 submenus it
                    // goes at position 5.
                    menuCreationParams.Position = bomMenuItem.SubMenus.Count + 1;

                    menuCreationParams.Type = BoMenuType.mt_STRING;
                    menuCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                    menuCreationParams.Enabled = true;
                    bomMenuItem.SubMenus.AddEx(menuCreationParams);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormType)
            {
                var form = eventInfo.CurrentForm;
                var bomMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                try
                {
                    // Checking Exists first skips RemoveEx when the before handler added nothing,
                    // as after a click outside the matrix.
                    if (bomMenuItem.SubMenus.Exists(ShowMRPRelationMap))
                    {
                        bomMenuItem.SubMenus.RemoveEx(ShowMRPRelationMap);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
