/*
 * Adds an extra entry to the SAP data menu while a row of the items matrix is right-clicked on
 * form type 1250000100, and removes it once the right-click has been handled. The before-handler
 * adds the entry only in OK mode and only for a matrix row above zero. The after-handler removes
 * the entry whenever it exists. Both handlers share the unique menu ID, and the before-handler
 * stores the clicked row in RowNo.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DataBinding;
using CylaLia.Core.DI.Database.SystemForms;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.UI.Events.SAP.SalesBlanketAgreement;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesBlanketAgreement
{
    [EnableEvent("1250000100")]
    public class SalesBlanketAgreementContextMenuInitializer : ApplicationRightClickEvent
    {
        public SalesBlanketAgreementContextMenuInitializer()
        {
        }

        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx != FormType)
                return;

            // OK mode means the form shows a saved record with no pending changes; in any other
            // mode no entry is added.
            if (eventInfo.CurrentForm.Mode != BoFormMode.fm_OK_MODE)
                return;

            // RowNo is set before the item check, so it is overwritten by any right-click on this
            // form in OK mode, even one outside the matrix.
            RowNo = eventInfo.Row;

            if (eventInfo.ItemUID != ItemsMatrixUID)
                return;

            // A row number of zero or less, such as the title row, adds no entry.
            if (RowNo <= 0)
                return;

            var oMenus = ConnectionHolder.Application.Menus;
            MenuItem oMenuItem;
            MenuCreationParams oCreationPackage;

            oMenuItem = oMenus.Item("1280"); //data menu
            oCreationPackage = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;

            oCreationPackage.UniqueID = ShowMRPRelationMap;
            // One past the current count appends the entry at the end; with 5 submenus it goes in
            // position 6.
            oCreationPackage.Position = oMenuItem.SubMenus.Count + 1;
            oCreationPackage.Type = BoMenuType.mt_STRING;
            oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
            oCreationPackage.Enabled = true;

            oMenuItem.SubMenus.AddEx(oCreationPackage);
        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx != FormType)
                return;

            var oForm = eventInfo.CurrentForm;

            MenuItem oMenuItem;
            oMenuItem = ConnectionHolder.Application.Menus.Item("1280"); //data menu

            try
            {
                // Removal runs after every right-click on this form, including ones where the
                // before-handler returned early, so the Exists check keeps it from removing an
                // entry that was never added.
                if (oMenuItem.SubMenus.Exists(ShowMRPRelationMap))
                {
                    oMenuItem.SubMenus.RemoveEx(ShowMRPRelationMap);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
