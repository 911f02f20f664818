/*
 * Adds the "shwMRLM" entry under menu 1280 when a matrix row is right-clicked on a form of type
 * 1250000940 in OK mode. It removes the entry once the right-click completes, so the entry exists
 * only while that context menu is shown. The clicked row is kept in the static RowNo, a single
 * value shared by every open form, for the click handler to read.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryTransferRequest
{
    [EnableEvent("1250000940")]
    public partial class InventoryTransferRequestContextMenuInitializer : ApplicationRightClickEvent
    {
        // The client's form type, its item matrix, the menu entry the click handler answers, and the
        // row of the last right-click (read by the click handler).
        private const string FormType = "1250000940";
        private const string ItemsMatrixUID = "23";
        public const string ShowMRPRelationMap = "shwMRLM";
        public static int RowNo;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Returning here, for other form types or modes, leaves RowNo at the value from an
            // earlier right-click.
            if (formTypeEx != FormType || eventInfo.CurrentForm.Mode != BoFormMode.fm_OK_MODE) return;

            // RowNo is stored before the matrix check, so right-clicks on other items of the form
            // also overwrite it.
            RowNo = eventInfo.Row;

            if (eventInfo.ItemUID == ItemsMatrixUID && RowNo > 0)
            {
                MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");
                MenuCreationParams menuCreationParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                menuCreationParams.UniqueID = ShowMRPRelationMap;
                // Count + 1 appends the entry after the existing submenus.
                menuCreationParams.Position = menuItem.SubMenus.Count + 1;
                menuCreationParams.Type = BoMenuType.mt_STRING;
                menuCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                menuCreationParams.Enabled = true;

                menuItem.SubMenus.AddEx(menuCreationParams);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx != FormType) return;

            Form form = eventInfo.CurrentForm;
            MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");

            try
            {
                // The Exists check skips removal when the entry was never added, as after a
                // right-click outside the matrix or outside OK mode.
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
