/*
 * Adds a temporary translated entry to client menu "1280" while a right-click on item matrix "38"
 * of form type 1250000100 is handled, then removes it. The before-handler stores the clicked row
 * in a static field and adds the entry for matrix rows above zero in OK mode. The after-handler
 * deletes the entry whenever it exists, so the next click starts without it.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.Native;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesBlanketAgreement
{
    [EnableEvent("1250000100")]
    public class SalesBlanketAgreementContextMenuInitializer : ApplicationRightClickEvent
    {
        // The client's form type, its item matrix, the menu entry the click handler answers, and the
        // row of the last right-click (read by the click handler).
        private const string FormType = "1250000100";
        private const string ItemsMatrixUID = "38";
        public const string ShowMRPRelationMap = "shwMRLM";
        public static int RowNo;

        public SalesBlanketAgreementContextMenuInitializer() : base()
        {
        }

        [LogAspect]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormType)
            {
                // In any other form mode nothing is added and RowNo keeps the value from an
                // earlier click.
                if (eventInfo.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    // The row is stored for any item clicked in OK mode, not only the matrix.
                    RowNo = eventInfo.Row;
                    if (eventInfo.ItemUID == ItemsMatrixUID && RowNo > 0)
                    {
                        MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");
                        MenuCreationParams menuCreationParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                        menuCreationParams.UniqueID = ShowMRPRelationMap;
                        // Count + 1 puts the entry after the existing submenus: with 5 entries it
                        // takes position 6.
                        menuCreationParams.Position = menuItem.SubMenus.Count + 1;
                        menuCreationParams.Type = BoMenuType.mt_STRING;
                        menuCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                        menuCreationParams.Enabled = true;
                        menuItem.SubMenus.AddEx(menuCreationParams);
                    }
                }
            }
        }
        [LogAspect]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormType)
            {
                Form form = eventInfo.CurrentForm;
                MenuItem menuItem;
                menuItem = ConnectionHolder.Application.Menus.Item("1280");
                try
                {
                    // Checking first keeps removal from failing after clicks where no entry was
                    // added, such as on another item or in another mode.
                    if (menuItem.SubMenus.Exists(ShowMRPRelationMap))
                    {
                        menuItem.SubMenus.RemoveEx(ShowMRPRelationMap);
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
