/*
 * Adds an entry under menu "1280" when the user right-clicks a row of matrix "38" on form type
 * "142" in OK mode, and removes that entry in the after-right-click handler. The clicked row goes
 * into the public static RowNo, which PurchaseOrderContextMenuEventHandler reads when the entry is
 * chosen. RowNo is a single static value, so every form instance shares it.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
namespace CylaLia.ProcessForce.UI.Events.SAP.PurchaseOrder
{
    [EnableEvent("142")]
    public class PurchaseOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        // The client's form type, its item matrix, the menu entry the click handler answers, and the
        // row of the last right-click (read by the click handler).
        private const string FormType = "142";
        private const string ItemsMatrixUID = "38";
        public const string ShowMRPRelationMap = "shwMRLM";
        public static int RowNo;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // RowNo is overwritten on every OK-mode right-click on this form, not only on matrix
            // rows, so the click handler sees the row from the latest event.
            if (formTypeEx == FormType && eventInfo.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
            {
                RowNo = eventInfo.Row;
                // Right-clicks outside the matrix, or with a row of 0 or less, add no entry.
                if (eventInfo.ItemUID == ItemsMatrixUID && RowNo > 0)
                {
                    MenuItem parentMenu = ConnectionHolder.Application.Menus.Item("1280");
                    MenuCreationParams menuParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                    menuParams.UniqueID = ShowMRPRelationMap;
                    // Count + 1 appends the entry after the existing submenus.
                    menuParams.Position = parentMenu.SubMenus.Count + 1;
                    menuParams.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                    menuParams.String = Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                    menuParams.Enabled = true;
                    parentMenu.SubMenus.AddEx(menuParams);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormType)
            {
                Form form = eventInfo.CurrentForm;
                MenuItem parentMenu = ConnectionHolder.Application.Menus.Item("1280");
                try
                {
                    // The Exists check is needed because the before-handler adds the entry only in
                    // some cases, and removing an id that is not present would fail.
                    if (parentMenu.SubMenus.Exists(ShowMRPRelationMap))
                        parentMenu.SubMenus.RemoveEx(ShowMRPRelationMap);
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
