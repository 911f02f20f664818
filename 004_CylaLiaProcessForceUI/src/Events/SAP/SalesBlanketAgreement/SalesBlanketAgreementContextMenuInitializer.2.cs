/*
 * Adds a translated "show MRP relation map" entry under menu "1280" when the items matrix is
 * right-clicked on a data row while the form is in OK mode, and removes that entry once the
 * right-click finishes. The clicked row is kept in RowNo so that the chosen entry can act on it.
 * Adding happens in the before-handler and removal in the after-handler, so the entry exists only
 * during a single context-menu display.
 */
using System;
using CylaLia.Core.ProcessForceCore.DataSetters.UDO;
using SAPbobsCOM;
using System.Windows.Forms;
using CylaLia.Core.Common;
using CylaLia.Core.Connection;
using CylaLia.Core.Connection.Services.UserManagement;
using CylaLia.Core.DataBinding;
using CylaLia.Core.Helpers;
using CylaLia.Core.ProcessForceCore.Dto.ApiContext;
using CylaLia.Core.ProcessForceCore.Dto.ApiContext.Factories;
using CylaLia.Core.ProcessForceCore.Metadata;
using CylaLia.Core.ProcessForceCore.UDO;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Forecasting;
using CylaLia.ProcessForce.UI;
using SAPbouiCOM;
using Density = CylaLia.Core.UI.Density;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesBlanketAgreement
{
    [EnableEvent("1250000100")]
    public class SalesBlanketAgreementContextMenuInitializer : ApplicationRightClickEvent

    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Both the form type and OK mode must hold, so no entry is offered in other form
            // modes.
            if (formTypeEx==FormType && eventInfo.CurrentForm.Mode==BoFormMode.fm_OK_MODE)
                {
                // RowNo is overwritten on every qualifying right-click, even one outside the
                // matrix, so it always holds the latest clicked row.
                RowNo = eventInfo.Row;
                // A row number of zero or less adds no entry.
                if (eventInfo.ItemUID == ItemsMatrixUID && RowNo>0)
                    {
                    var menuParent = ConnectionHolder.Application.Menus.Item("1280");
                    var updateStatusMenu = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                    updateStatusMenu.UniqueID = ShowMRPRelationMap;
                    // Count + 1 appends the entry after the existing submenus of "1280".
                    updateStatusMenu.Position = menuParent.SubMenus.Count + 1;
                    updateStatusMenu.Type = BoMenuType.mt_STRING;
                    updateStatusMenu.String = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                    updateStatusMenu.Enabled = true;
                    menuParent.SubMenus.AddEx(updateStatusMenu);                        
                }
            }
        }

        /// <summary>
        /// This runs for every right-click on FormType whatever the mode, so removal happens even
        /// when nothing was added.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == FormType)
            {
                var form = eventInfo.CurrentForm;
                var menuParent = ConnectionHolder.Application.Menus.Item("1280");
                
                try
                {
                    // The Exists check keeps RemoveEx from being called for an entry that was
                    // never added.
                    if (menuParent.SubMenus.Exists(ShowMRPRelationMap))
                    {
                        menuParent.SubMenus.RemoveEx(ShowMRPRelationMap);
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
