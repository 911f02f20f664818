/*
 * Adds a translated "SSCcm" entry under menu "1280" while a right-click is handled on the form
 * type named in the EnableEvent attribute, and removes it in the after-handler. The before-handler
 * reads the CardCode and CardType of the form's "OCRD" data source. It adds the entry only for
 * card type "S" with the form in OK mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.BusinessParnters
{
    [EnableEvent("134")]
    class BusinessPartnersContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                var form = eventInfo.CurrentForm;
                string cardCode = string.Empty;
                string cardType = string.Empty;

                var oDataSources = form.DataSources;
                var oDataSourcesDB = oDataSources.DBDataSources;
                var oDSTable = oDataSourcesDB.Item("OCRD");

                // The finally block releases the COM objects even when GetValue throws. Values
                // come from row 0 only.
                try
                {
                    cardCode = oDSTable.GetValue("CardCode", 0);
                    cardType = oDSTable.GetValue("CardType", 0);
                }
                finally
                {
                    Memory.ReleaseComObject(oDSTable, oDataSourcesDB, oDataSources);
                }

                // Any other card type, or any form mode other than OK, adds no entry.
                if ((cardType == "S") && (form.Mode == BoFormMode.fm_OK_MODE) )
                {
                    var oMenus = ConnectionHolder.Application.Menus.Item("1280");

                    dynamic oCreationPackage = null;
                    oCreationPackage = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                    oCreationPackage = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                    oCreationPackage.Type = BoMenuType.mt_STRING;
                    oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_BusinessPartners_CreateSupplierScoreCardMenu");
                    oCreationPackage.UniqueID = "SSCcm";
                    oCreationPackage.Enabled = true;
                    // Appends after the existing submenus. For example, with 4 submenus the new
                    // entry gets position 5.
                    oCreationPackage.position = oMenus.SubMenus.Count + 1;
                    oMenus.SubMenus.AddEx(oCreationPackage);
                }
            }
            catch (Exception e)
            {
                // Errors are registered and shown to the user rather than rethrown, so the
                // right-click still proceeds.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            MenuItem oMenuItem;
            try
            {
                oMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                // Checking Exists first means right-clicks where no entry was added do nothing
                // here. Any exception is swallowed silently.
                if (oMenuItem.SubMenus.Exists("SSCcm"))
                {
                    oMenuItem.SubMenus.RemoveEx("SSCcm");
                }
            }
            catch { }
        }
    }
}
