/*
 * Adds the "shwMRLM" entry under menu "1280" when a row of matrix "38" is right-clicked while the
 * form is in OK mode. It removes that entry again after every right-click on this form type. The
 * before-handler saves the clicked row in static RowNo, and the click handler reads it later when
 * the entry is chosen.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.Document;
using CylaLia.ProcessForce.UI.Events.SAP.SalesQuotation;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesQuotation
{
    [CylaLia.Core.UI.Attributes.EnableEvent("149")]
    public partial class SalesQuotationContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        // The client's form type, its item matrix, the menu entry the click handler answers, and the
        // row of the last right-click (read by the click handler).
        private const string FormType = "149";
        private const string ItemsMatrixUID = "38";
        public const string ShowMRPRelationMap = "shwMRLM";
        /// <summary>
        /// Static, so it is shared by every open form of this type and holds only the most recent
        /// right-click.
        /// </summary>
        public static int RowNo;

        [Log]
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormType && eventInfo.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                // This is set before the item check, so a right-click anywhere on the form in OK
                // mode overwrites it, not only clicks on the matrix.
                RowNo = eventInfo.Row;
                if (eventInfo.ItemUID == ItemsMatrixUID && RowNo > 0)
                {
                    SAPbouiCOM.MenuItem oMenuItemMain = ConnectionHolder.Application.Menus.Item("1280");
                    SAPbouiCOM.MenuCreationParams oMenuCreationPrms = ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams) as SAPbouiCOM.MenuCreationParams;
                    oMenuCreationPrms.UniqueID = ShowMRPRelationMap;
                    // Count + 1 places the entry after all existing submenus.
                    oMenuCreationPrms.Position = oMenuItemMain.SubMenus.Count + 1;
                    oMenuCreationPrms.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                    oMenuCreationPrms.String = Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                    oMenuCreationPrms.Enabled = true;

                    oMenuItemMain.SubMenus.AddEx(oMenuCreationPrms);
                }
            }
        }

        [Log]
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormType)
            {
                SAPbouiCOM.Form oForm = eventInfo.CurrentForm;
                SAPbouiCOM.MenuItem oMenuItem;
                oMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                try
                {
                    // The entry is only added for matrix rows, but removal runs on every
                    // right-click on this form type. The Exists check avoids removing an entry
                    // that was never added.
                    if (oMenuItem.SubMenus.Exists(ShowMRPRelationMap))
                        oMenuItem.SubMenus.RemoveEx(ShowMRPRelationMap);
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
