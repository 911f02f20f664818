/*
 * Adds a temporary entry to menu 1280 when a business partner form (type 134) is right-clicked,
 * and removes it afterwards. Before the menu shows, it reads CardType from row 0 of OCRD. For card
 * type S with the form in OK mode, it appends a string entry with UID SSCcm and a translated
 * caption. After the right-click it removes that entry if present, so each right-click starts
 * without it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Messages;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.BusinessParnters
{
    [EnableEvent("134")]
    class BusinessPartnersContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var SSCcmUID = "SSCcm";
            try
            {
                var form = eventInfo.CurrentForm;
                var CardCode = string.Empty;
                var cardType = string.Empty;
                DataSource dataSource = form.DataSources;
                DBDataSources dbDataSources = dataSource.DBDataSources;
                DBDataSource dbdataSourceOCRD = dbDataSources.Item(Constants.Tables.OCRD);
                try
                {
                    CardCode = dbdataSourceOCRD.GetValue(Constants.Fields.CardCode, 0);
                    cardType = dbdataSourceOCRD.GetValue("CardType", 0);
                }
                finally
                {
                    // The data source COM objects are released in finally even if a read fails,
                    // before the menu is touched.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbdataSourceOCRD, dbDataSources, dataSource);
                }
                if (cardType == "S" && form.Mode == BoFormMode.fm_OK_MODE)
                {
                    MenuItem editMenu = ConnectionHolder.Application.Menus.Item("1280");
                    dynamic createParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                    createParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
                    createParams.Type = BoMenuType.mt_STRING;
                    createParams.String = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BusinessPartners_CreateSupplierScoreCardMenu");
                    createParams.UniqueID = SSCcmUID;
                    createParams.Enabled = true;
                    // Position is one past the current count, so with 5 sub-menus the entry lands
                    // at position 6, at the end.
                    createParams.Position = editMenu.SubMenus.Count + 1;
                    editMenu.SubMenus.AddEx(createParams);
                }
            }
            catch (Exception ex)
            {
                // Failures while reading the partner or adding the entry are registered and
                // displayed.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var SSCcmUID = "SSCcm";
            try
            {
                MenuItem editMenu = ConnectionHolder.Application.Menus.Item("1280");
                // Exists is checked first because the entry is only added for card type S in OK
                // mode; any error here is ignored.
                if (editMenu.SubMenus.Exists(SSCcmUID))
                    editMenu.SubMenus.RemoveEx(SSCcmUID);
            }
            catch { }

        }

    }
}
