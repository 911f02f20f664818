/*
 * Adds a context-menu entry under menu "1280" when a row of the item matrix is right-clicked on
 * the given form type in OK mode, and removes it again in the after-phase of the right-click. The
 * clicked row is stored in the static RowNo, which the click handler reads later to choose the
 * document line.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using static CylaLia.Core.Connection.ConnectionHolder;

namespace CylaLia.ProcessForce.UI.Events.SAP.PurchaseRequest
{
    [EnableEvent("1470000200")]
    public partial class PurchaseRequestContextMenuInitializer : ApplicationRightClickEvent
    {
        // The client's form type, its item matrix, the menu entry the click handler answers, and the
        // row of the last right-click (read by the click handler).
        private const string FormType = "1470000200";
        private const string ItemsMatrixUID = "38";
        public const string ShowMRPRelationMap = "shwMRLM";
        public static int RowNo;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            MenuItem extensionMenuItem;
            MenuCreationParams menuParams;

            // RowNo is updated for any right-click on this form in OK mode, even outside the
            // matrix, where the row can be zero or below; the handler ignores those values.
            if (formTypeEx == FormType && eventInfo.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
            {
                RowNo = eventInfo.Row;
                if (eventInfo.ItemUID == ItemsMatrixUID && RowNo > 0)
                {
                    extensionMenuItem = Application.Menus.Item("1280");
                    menuParams = Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                    menuParams.UniqueID = ShowMRPRelationMap;
                    // Count + 1 appends the entry after the existing submenus; with 4 submenus it
                    // takes position 5.
                    menuParams.Position = extensionMenuItem.SubMenus.Count + 1;
                    menuParams.Type = BoMenuType.mt_STRING;
                    // The label comes from the translation key, so its text follows the active
                    // language.
                    menuParams.String = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                    menuParams.Enabled = true;
                    extensionMenuItem.SubMenus.AddEx(menuParams);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            MenuItem extensionMenuItem;

            // Removal does not depend on form mode or the clicked item, so any right-click on this
            // form type clears the entry. The Exists check avoids removing an entry that was never
            // added.
            if (formTypeEx == FormType)
            {
                Form pForm = eventInfo.CurrentForm;
                extensionMenuItem = Application.Menus.Item("1280");
                try
                {
                    if (extensionMenuItem.SubMenus.Exists(ShowMRPRelationMap))
                    {
                        extensionMenuItem.SubMenus.RemoveEx(ShowMRPRelationMap);
                    }
                }
                catch (System.Exception ee)
                {
                    throw ee;
                }
            }
        }
    }
}
