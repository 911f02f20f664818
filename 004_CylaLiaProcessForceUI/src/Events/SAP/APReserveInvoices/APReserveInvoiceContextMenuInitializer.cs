/*
 * Shows a temporary context-menu entry while the user right-clicks a matrix row of the form, then
 * removes it. Before the menu opens, the handler records the clicked row in RowNo, which
 * APReserveInvoiceContextMenuEventHandler reads later. In OK mode, and only for a row above zero
 * in the items matrix, it appends the translated entry under menu "1280". After the right-click,
 * the entry is removed if it exists.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.APReserveInvoices
{
    using System;
    using CylaLia.Core.Connection;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using global::SAPbouiCOM;

    [EnableEvent("60092")]
    public partial class APReserveInvoiceContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormType && eventInfo.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
            {
                // RowNo is updated on every right-click in OK mode, even outside the matrix, so it
                // always holds the latest such click.
                RowNo = eventInfo.Row;
                if (eventInfo.ItemUID == ItemsMatrixUID && RowNo > 0)
                {
                    MenuItem parent = ConnectionHolder.Application.Menus.Item("1280");
                    MenuCreationParams paras = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                    paras.UniqueID = ShowMRPRelationMap;
                    // Using Count + 1 places the entry after all existing submenu entries.
                    paras.Position = parent.SubMenus.Count + 1;
                    paras.Type = BoMenuType.mt_STRING;
                    paras.String = Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                    paras.Enabled = true;
                    parent.SubMenus.AddEx(paras);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormType)
            {
                Form form = eventInfo.CurrentForm;
                MenuItem parent = ConnectionHolder.Application.Menus.Item("1280");
                try
                {
                    // The Exists check is needed because the before-handler may have added
                    // nothing, for example in a non-OK mode or on another item, and removal should
                    // only happen when the entry is present.
                    if (parent.SubMenus.Exists(ShowMRPRelationMap))
                    {
                        parent.SubMenus.RemoveEx(ShowMRPRelationMap);
                    }
                }
                catch(Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
