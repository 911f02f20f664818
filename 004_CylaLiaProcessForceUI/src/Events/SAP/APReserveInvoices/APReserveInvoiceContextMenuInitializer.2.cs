/*
 * Adds a context-menu entry under menu "1280" when the user right-clicks a row of the item matrix
 * on form type "60092" while the form is in OK mode. The same before-event stores the clicked row
 * in RowNo, which APReserveInvoiceContextMenuEventHandler reads when the entry is clicked. The
 * after-event removes the entry again, so it exists only around a right-click on that form.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.APReserveInvoices
{
    [EnableEvent("60092")]
    public partial class APReserveInvoiceContextMenuInitializer : ApplicationRightClickEvent
    {
        // The client's form type, its item matrix, the menu entry the click handler answers, and the
        // row of the last right-click (read by the click handler).
        private const string FormType = "60092";
        private const string ItemsMatrixUID = "38";
        public const string ShowMRPRelationMap = "shwMRLM";
        public static int RowNo;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // RowNo changes only in OK mode, and in any other mode it keeps the row from the last
            // OK-mode right-click.
            if (formTypeEx == FormType && eventInfo.CurrentForm.Mode==BoFormMode.fm_OK_MODE)
            {
                RowNo = eventInfo.Row;
                if (eventInfo.ItemUID == ItemsMatrixUID && RowNo > 0)
                {
                    var projectRightClickMenu = ConnectionHolder.Application.Menus.Item("1280");
                    var menuCreationParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                    menuCreationParams.UniqueID = ShowMRPRelationMap;
                    // The position is one past the current submenu count, so the entry goes last:
                    // after 5 existing entries it is placed at 6.
                    menuCreationParams.Position = projectRightClickMenu.SubMenus.Count + 1;
                    menuCreationParams.Type = BoMenuType.mt_STRING;
                    menuCreationParams.String = Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                    menuCreationParams.Enabled = true;
                    projectRightClickMenu.SubMenus.AddEx(menuCreationParams);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormType)
            {
                var mForm = eventInfo.CurrentForm;
                var projectRightClickMenu = ConnectionHolder.Application.Menus.Item("1280");

                try
                {
                    // The Exists check lets this run after every right-click on the form,
                    // including those where the before-event added nothing.
                    if (projectRightClickMenu.SubMenus.Exists(ShowMRPRelationMap))
                    {
                        projectRightClickMenu.SubMenus.RemoveEx(ShowMRPRelationMap);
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
