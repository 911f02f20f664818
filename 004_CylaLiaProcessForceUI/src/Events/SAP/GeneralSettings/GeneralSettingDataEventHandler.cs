/*
 * Validates the General Settings values held in form type 138's user data sources before the
 * form's data is updated, and saves them into the DORBEFEN_Config record with code "1" after a
 * successful update. The before-handler cancels the update through SetBubbleEvent with a
 * translated message. It can also create a production tree for the dummy header item as a side
 * effect. The after-handler copies every user data source named in five static dictionaries into
 * that record in one Update call, then refreshes the configuration, App Engine and menus.
 * LoadDataFromDb reads the same dictionaries in the opposite direction, and the two ConvertDate
 * overloads translate between yyyyMMdd text and DateTime.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net.Http;

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Menu;
using System.Xml;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.API.Configuration;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    /// <summary>
    /// The attribute and HandleEvent both name form type "138"; HandleEvent filters each business
    /// object event on that type before either handler runs.
    /// </summary>
    [EnableEvent("138")]
    class GeneralSettingDataEventHandler : ApplicationDataEvent
    {
        // Set while OnFormDataUpdateAfter runs (see there).
        private bool guard;

        public GeneralSettingDataEventHandler()
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form, its DataSources and UserDataSources are released in the outer finally, in
            // the reverse order from this.
            Form form = businessObjectInfo.CurrentForm;
            DataSource ds = form.DataSources;
            UserDataSources uds = ds.UserDataSources;
            
            try
            {
                // Taken outside the inner try but released in that try's finally, together with
                // the expiry sources.
                UserDataSource shelfTimeUds = uds.Item("U_ShelfT");

                #region Expiry
                var expiryUds = uds.Item("U_Expiry");
                var consumeUds = uds.Item("U_Consume");
                var expiryWarningUds = uds.Item("U_ExpWarn");
                var consumeWarningUds = uds.Item("U_ConsWarn");

                var revisionCodeUds = uds.Item("RevCode");
                var expEvalTypeUds = uds.Item("U_ExpTyp");
                var expTemplateUds = uds.Item("U_ExpTmpl");

                var mrpCoProdDefinitionType = uds.Item("DCDType");
                var mrpCoProdDefinitionPriceList = uds.Item("DCDPL");

                try
                {
                    // The first checks return at once, so one failure here skips every later
                    // validation in this method.
                    if (string.IsNullOrEmpty(revisionCodeUds.Value.Trim()))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_GS_REvisionMustBeFilled"));
                        return;
                    }

                    if (string.IsNullOrEmpty(expEvalTypeUds.Value.Trim()))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ExpEvalTypeMustBeSelected"));
                        return;
                    }

                    // Evaluation type "Q", compared without regard to case, is the only type that
                    // needs an expiry template.
                    if (expEvalTypeUds.Value.Trim().ToString().Equals("Q"
                        , StringComparison.InvariantCultureIgnoreCase)
                        && string.IsNullOrEmpty(expTemplateUds.Value.Trim()))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ExpEvalTemplateMustBeSelected"));
                        return;
                    }

                    // For "15d" Days is 15; for "2d6h" Days is 2 and Hours is 6, and Hours is not
                    // used below. IsMatch finds the pattern anywhere in the trimmed text, and
                    // Match below takes its first occurrence.
                    const string shelfTimeRegex = @"(?<Days>(\d+))d{1}((?<Hours>(\d+))h)*";
                    var shelfTimeRegExp = new Regex(shelfTimeRegex);

                    var shelfTimeText = shelfTimeUds.ValueEx.Trim();

                    if (!shelfTimeRegExp.IsMatch(shelfTimeText))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_U_ShelfTimeValidation"));
                        return;
                    }

                    var expiry = expiryUds.ValueEx.Trim();
                    var consume = consumeUds.ValueEx.Trim();

                    // The warning-day count stays 0 unless an expiry or consume flag is "Y".
                    int warningDays = 0;

                    if (expiry == "Y")
                    {
                        Int32.TryParse(expiryWarningUds.ValueEx, out warningDays);
                    }
                    if (consume == "Y")
                    {
                        // When both flags are "Y", the consume warning replaces the expiry
                        // warning. If its text does not parse, TryParse sets warningDays back to
                        // 0.
                        Int32.TryParse(consumeWarningUds.ValueEx, out warningDays);
                    }
                    
                    // Days holds only digits, but a value beyond Int32 throws OverflowException,
                    // which the outer catch turns into a cancel that shows the exception text.
                    var shelfTime = Convert.ToInt32(shelfTimeRegExp.Match(shelfTimeText).Groups["Days"].Value);

                    // A shelf time of 0 turns the rule off. For example, shelf time 10 with 14
                    // warning days is rejected, while 14 with 14 passes.
                    if (shelfTime != 0 || warningDays !=0)
                    {
                        if (shelfTime < warningDays && shelfTime != 0)
                        {
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_U_ShelfTimeWarningValidation"));
                            return;
                        }
                    }

                    var mrpDefinitionType = mrpCoProdDefinitionType.ValueEx;
                    var mrpDefinitionPriceList = mrpCoProdDefinitionPriceList.ValueEx;

                    // Cost definition types "PL" and "PN" both need a price list in DCDPL. Any
                    // other type passes with an empty one.
                    if (mrpDefinitionType == "PL" || mrpDefinitionType == "PN")
                    {
                        if (string.IsNullOrEmpty(mrpDefinitionPriceList))
                        {
                            // you must select a price list if you want to use that option 
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_DefaultPriceListMustBeDefined"));
                            return;
                        }
                    }

                    try
                    {
                        // The dummy header item code is read from the edit text on the form, not
                        // from a user data source. An empty code skips every dummy-item check.
                        var DummyItemScTbx = businessObjectInfo.CurrentForm.Items.Item("MrpHImTbx");
                        var DummyItemCode = ((EditText)DummyItemScTbx.Specific).Value;
                        if (!string.IsNullOrEmpty(DummyItemCode))
                        {
                            // The dummy header item must be an inventory item, must not be a
                            // sales, purchase or asset item, must be managed by neither batch nor
                            // serial numbers, must not be phantom and must have a default
                            // warehouse. With the OADM ContInvnt value "Y", it must also use
                            // standard costing.
                            var ItemMaster = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oItems) as SAPbobsCOM.IItems;
                            ItemMaster.GetByKey(DummyItemCode);
                            // InventoryItem is a BoYesNoEnum, and 0 is tNO.
                            if ((int)ItemMaster.InventoryItem == 0 )
                            {
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_DummyHeaderGenSettInventoryUnchecked"));
                                return;
                            }
                            if (ItemMaster.SalesItem == BoYesNoEnum.tYES || ItemMaster.PurchaseItem == BoYesNoEnum.tYES ||ItemMaster.AssetItem == BoYesNoEnum.tYES)
                            {
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_DummyHeaderGenSettCheckedHeaderCheckbox"));
                                return;
                            }
                            if (ItemMaster.ManageBatchNumbers == BoYesNoEnum.tYES || ItemMaster.ManageSerialNumbers == BoYesNoEnum.tYES)
                            {
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_DummyHeaderGenSettManageBy"));
                                return;
                            }
                            if (ItemMaster.IsPhantom == BoYesNoEnum.tYES)
                            {
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_DummyHeaderGenSettIsPhantom"));
                                return;
                            }
                            if(String.IsNullOrEmpty(ItemMaster.DefaultWarehouse))
                            {
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_DummyHeaderGenSettLackOfDefaultWarehouse"));
                                return;
                            }
                            if (QueryManager.ExecuteSimpleQuery<string>("", "OADM", "ContInvnt") == "Y" && ItemMaster.CostAccountingMethod != BoInventorySystem.bis_Standard)
                            {
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_DummyHeaderGenSettInventoryMethodIsNotStandard"));
                                return;
                            }
                            // A tree exists for the item when the loaded TreeCode equals the item
                            // code. Otherwise a new one is created.
                            var productTrees = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oProductTrees) as IProductTrees;
                            productTrees.GetByKey(DummyItemCode);
                            if (productTrees.TreeCode != DummyItemCode)
                            {
                                // The new production tree has quantity 1 and the item's default
                                // warehouse. It gets one component of quantity 1 when MrpDImTbx
                                // holds a code. It is written here in the before-event, so it
                                // stays even when a later check cancels the update.
                                var product = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oProductTrees) as IProductTrees;
                                product.TreeCode = DummyItemCode;
                                product.Quantity = 1;
                                product.Warehouse = ItemMaster.DefaultWarehouse;
                                product.TreeType = BoItemTreeTypes.iProductionTree;
                                var productLines = product.Items;
                                var dummyComponentScTbx = businessObjectInfo.CurrentForm.Items.Item("MrpDImTbx");
                                var componentItemCode = ((EditText)dummyComponentScTbx.Specific).Value;
                                if (!String.IsNullOrEmpty(componentItemCode))
                                {
                                    productLines.ItemCode = componentItemCode;
                                    productLines.Quantity = 1;
                                }
                                product.Items.Add();
                                product.Add();                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the item or tree calls is logged and displayed. The
                        // update is then cancelled with the same message key as the phantom check.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, false, ex);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_DummyHeaderGenSettIsPhantom"));
                        return;
                    }

                }
                finally
                {
                    // Only the sources listed here are released in this finally.
                    Memory.ReleaseComObject(mrpCoProdDefinitionPriceList);
                    Memory.ReleaseComObject(mrpCoProdDefinitionType);
                    Memory.ReleaseComObject(consumeWarningUds);
                    Memory.ReleaseComObject(expiryWarningUds);
                    Memory.ReleaseComObject(consumeUds);
                    Memory.ReleaseComObject(expiryUds);
                    Memory.ReleaseComObject(shelfTimeUds);
                }
                #endregion Expiry
                #region MrpSettings

                // These three sources are stored through dicStrKind as the purchase request,
                // purchase order and goods receipt PO series fields. From here on checks no longer
                // return, so several failures can each call SetBubbleEvent during one update.
                var mrpResQcTestOrdDel = uds.Item("SrsPrRq");
                var mrpResQcTestOrdPr = uds.Item("SrsPrOr");
                var mrpResQcTestOrdDoc = uds.Item("SrsGRPo");

                try
                {
                    // A series counts as missing when it is empty or "0".
                    if (string.IsNullOrEmpty(mrpResQcTestOrdDel.ValueEx) || mrpResQcTestOrdDel.ValueEx == "0")
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_InvalidPurchaseRequestSeries"));
                    }

                    if (string.IsNullOrEmpty(mrpResQcTestOrdPr.ValueEx) || mrpResQcTestOrdPr.ValueEx == "0")
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_InvalidPurchaseOrderSeries"));
                    }

                    if (string.IsNullOrEmpty(mrpResQcTestOrdDoc.ValueEx) || mrpResQcTestOrdDoc.ValueEx == "0")
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_InvalidGoodsReceiptPoSeries"));
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(mrpResQcTestOrdDoc);
                    Memory.ReleaseComObject(mrpResQcTestOrdPr);
                    Memory.ReleaseComObject(mrpResQcTestOrdDel);
                }

                #endregion
                #region SimpleShortageCalculation
                var sscTotal = uds.Item("SSCTotal");
                try
                {
                    // The value is parsed with invariant culture, so "99.5" reads as 99.5 in any
                    // locale and is rejected as under 100. Only exactly 100 passes. Text that does
                    // not parse throws FormatException, which ends in the outer catch.
                    var sscTotalPercentage = float.Parse(sscTotal.ValueEx, CultureInfo.InvariantCulture.NumberFormat);
                    if (sscTotalPercentage > 100)
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_SSCTotalPercentagOver100"));
                    } else if (sscTotalPercentage < 100)
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_SSCTotalPercentageUnder100"));
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(sscTotal);
                }
                #endregion SimpleShortageCalculation
                #region AppEngine
                // The App Engine flag and URL are checked together: an enabled engine needs a URL,
                // and any URL that is given must pass ValidateServiceAddress.
                var appEngineEnabledUds = uds.Item("EnbAEUds");
                var appEngineUrlUds = uds.Item("AEUrlUds");

                try
                {
                    var isAppEngineEnabled = appEngineEnabledUds.Value == "Y";
                    var appEngineUrl = appEngineUrlUds.Value;
                    if (isAppEngineEnabled && string.IsNullOrEmpty(appEngineUrl))
                    {
                        //AppEngine cannot be null
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_Invalid_AEAddress"));
                    }

                    if (!string.IsNullOrEmpty(appEngineUrl))
                    {
                        if (!AppEngineManagerUI.ValidateServiceAddress(appEngineUrl))
                        {
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_Invalid_AEAddress"));
                        }
                        else
                        {
                            // The slash is added to the data source itself, so the after-handler
                            // saves the address with it. For example, "host/api" is stored as
                            // "host/api/".
                            if (!appEngineUrl.EndsWith("/"))
                            {
                                appEngineUrlUds.Value += "/";
                            }

                            // The connection is tested only when the engine is enabled. A valid
                            // address with the engine disabled is saved without contacting it.
                            if (isAppEngineEnabled && !AppEngineManagerUI.CheckConnection(appEngineUrlUds.Value))
                            {
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_Invalid_AEAddress"));
                            }
                        }
                    }



                }
                finally
                {
                    Memory.ReleaseComObject(appEngineEnabledUds);
                    Memory.ReleaseComObject(appEngineUrlUds);
                }

                #endregion

                var repLimitFrUDS = uds.Item("RepLimitFr");
                var repLimitToUDS = uds.Item("RepLimitTo");
                try
                {
                    // Text that does not parse becomes the OLE Automation base date. Two empty
                    // limits are therefore equal and pass. Only a from-date later than the to-date
                    // is rejected.
                    var from = ConvertDate(repLimitFrUDS.ValueEx);
                    var to = ConvertDate(repLimitToUDS.ValueEx);

                    if (DateTime.Compare(from, to) > 0)
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_InvalidHANAReportsLimitDates"));
                    }
                }
                finally
                {
                    // This overload releases both sources in one call.
                    Memory.ReleaseComObject(new object[] { repLimitToUDS, repLimitFrUDS });
                }

                var connTimeoutUDS = uds.Item("ConnTmOut");
                var commTimeoutUDS = uds.Item("CommTmOut");
                try
                {
                    int connTimeout;
                    int commTimeout;

                    // Text that does not parse leaves a timeout at 0. For example, connection 30
                    // with command 60 is rejected, and 0 with 0 passes.
                    Int32.TryParse(connTimeoutUDS.ValueEx, out connTimeout);
                    Int32.TryParse(commTimeoutUDS.ValueEx, out commTimeout);

                    if (commTimeout < 0 || connTimeout < 0 || commTimeout > connTimeout)
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_InvalidSQLTimeouts"));
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(new object[] { connTimeoutUDS, commTimeoutUDS });
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any section, such as parse errors, are registered and cancel the
                // update with their raw message.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The after-handler does nothing when the update failed or while the guard is set.
            if (businessObjectInfo.ActionSuccess && !guard)
            {

                IsNewCostingEnabled();
                bool isNewCostingEnabledOnForm = false;

                // The guard is set before any work and cleared only in the last finally, so a
                // nested call of this handler in that span does nothing.
                guard = true;
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // A failed save is displayed but does not stop the refresh, App Engine and
                    // menu steps that follow.
                    SaveDataToDb(form, ref isNewCostingEnabledOnForm);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }

                try
                {
                    // The refresh runs after the save so the configuration reads the values just
                    // written. Only ConfigurationReadException is caught here; any other exception
                    // leaves this method.
                    global::CylaLia.ProcessForce.API.Configuration.GeneralSettings.Refresh("");

                }
                catch (ConfigurationReadException crex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(crex.Message, true, crex);
                }

                // The App Engine is initialized again after the refresh, which follows the saving
                // of the App Engine flag and address.
                AppEngineManagerUI.Initialize(true);


                try
                {
                    // The add-on menu is rebuilt from menu.xml, then the production, resources,
                    // MRP and App Engine menus are set, after the configuration has been
                    // refreshed.
                    var mm = new MenuManager("UI/Menu/menu.xml",
                        ConnectionHolder.Application,
                        "DORBEFEN_MENU", false);

                    SapMenuInitializer.SetProductionMenu();
                    SapMenuInitializer.SetResourcesMenu();
                    SapMenuInitializer.SetMrpMenu();
                    AppEngineManagerUI.SetAEMenu();
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Clearing the guard lets the next successful update run this handler again.
                    Memory.ReleaseComObject(form);
                    guard = false;
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from form type "138" are handled.
            return businessObjectInfo.FormTypeEx == "138";
        }

        /// <summary>
        /// returns true if the new costing is enabled from the DORBEFEN_CONFIG table - compared with U_EnableNewCosting
        /// </summary>
        private bool IsNewCostingEnabled()
        {
            // The query reads the same single record, Code "1", that GetGeneralData loads. The
            // record set is disposed by the using block.
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_CONFIG";
            queryManager.SetSimpleResultFields(new string[] { "U_EnableNewCosting" });
            queryManager.SetSimpleWhereFields("Code");
            using (var recordSet = queryManager.ExecuteSimpleParameters("", "1"))
            {
                if (recordSet.RecordCount == 0)
                {
                    return false;
                }
                // The field value is read as dynamic, and only the text "Y" counts as enabled.
                dynamic field = recordSet.Fields.Item("U_EnableNewCosting").Value;
                return field.ToString() == "Y";
            }
        }

        /// <summary>
        /// Service over the DORBEFEN_Config UDO. Both the read and the update go through it.
        /// </summary>
        private GeneralService GetGeneralService()
        {
            CompanyService oCmpSrv;
            GeneralService oGeneralService;
            // The company service supplies the general service by the UDO's code.
            oCmpSrv = ConnectionHolder.Company.GetCompanyService();
            oGeneralService = oCmpSrv.GetGeneralService("DORBEFEN_Config");
            return oGeneralService;
        }

        private GeneralData GetGeneralData(GeneralService gs)
        {
            // The configuration is one record keyed by Code "1". Both the update and
            // LoadDataFromDb's caller work on that record.
            GeneralDataParams generalKey = (GeneralDataParams)gs.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
            generalKey.SetProperty("Code", "1");
            return gs.GetByParams(generalKey);
        }

        private void SaveDataToDb(GeneralData gd, string column, int value)
        {
            // Each branch runs the same compare-then-set statement, so the column lists do not
            // change the result.
            if (column == "U_MrpCoProdSeries"
                || column == "U_InspDays"
                || column == "U_ExpWarn"
                || column == "U_ConsWarn"
                || column == "U_ProSrsPurReq"
                || column == "U_ProSrsPurOrd"
                || column == "U_ProSrsGoodsRcpPO"
                || column == "U_ProSrsGoodsReturn"
                ) // ints
            {
                if (gd.GetProperty(column) != value) gd.SetProperty(column, value);
            }
            else if (column == "U_QcRscGrp" || column == "U_QcItmGrp")
            {
                if (gd.GetProperty(column) != value) gd.SetProperty(column, value);
            }
            else
            {
                if (gd.GetProperty(column) != value) gd.SetProperty(column, value);
            }

        }

        private void SaveDataToDb(GeneralData gd, string column, string value) // strings
        {
            // The three columns below also reload menus through batch-action XML files at relative
            // paths when their value changes. Empty or "N" loads the Disable file and "Y" loads
            // the Enable file. Any other value sets the property without touching the menus. The
            // menus change at once, before the caller's single Update call, so they can differ
            // from the stored value if that call fails.
            if (column == "U_DfltProd")
            {
                if (gd.GetProperty(column) != value)
                {
                    gd.SetProperty("U_DfltProd", value);
                    if(String.IsNullOrEmpty(value) || value == "N")
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load("UI/Forms/SAP/GeneralSettings/DisableMenu.xml");
                        string strxml = xmlDoc.InnerXml;
                        ConnectionHolder.Application.LoadBatchActions(ref strxml);
                    }
                    else if(value == "Y")
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load("UI/Forms/SAP/GeneralSettings/EnableMenu.xml");
                        string strxml = xmlDoc.InnerXml;
                        ConnectionHolder.Application.LoadBatchActions(ref strxml);
                    }
                }

            }
            else if (column == "U_ShowResourceMenu")
            {
                if (gd.GetProperty(column) != value)
                {
                    gd.SetProperty("U_ShowResourceMenu", value);
                    if (String.IsNullOrEmpty(value) || value == "N")
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load("UI/Forms/SAP/GeneralSettings/DisableResourcesMenu.xml");
                        string strxml = xmlDoc.InnerXml;
                        ConnectionHolder.Application.LoadBatchActions(ref strxml);
                    }
                    else if (value == "Y")
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load("UI/Forms/SAP/GeneralSettings/EnableResourcesMenu.xml");
                        string strxml = xmlDoc.InnerXml;
                        ConnectionHolder.Application.LoadBatchActions(ref strxml);
                    }
                }

            }
            else if (column == "U_EnableNewCosting")
            {
                if (gd.GetProperty(column) != value)
                {
                    gd.SetProperty("U_EnableNewCosting", value);
                    if (String.IsNullOrEmpty(value) || value == "N")
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load("UI/Forms/SAP/GeneralSettings/DisableCostsComparisonMenu.xml");
                        string strxml = xmlDoc.InnerXml;
                        ConnectionHolder.Application.LoadBatchActions(ref strxml);
                    }
                    else if (value == "Y")
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load("UI/Forms/SAP/GeneralSettings/EnableCostsComparisonMenu.xml");
                        string strxml = xmlDoc.InnerXml;
                        ConnectionHolder.Application.LoadBatchActions(ref strxml);
                    }
                }

            }
            else
            {
                // Every other string column is only compared and set.
                if (gd.GetProperty(column) != value) gd.SetProperty(column, value);
            }

        }

        private void SaveDataToDb(GeneralData gd, string column, float value) // floats
        {
            // As in the int overload, both branches run the same statement.
            if (column == "U_SSCCmpl"
                || column == "U_SSCFQCT"
                || column == "U_SSCRet"
                || column == "U_SSCOnTime"
                || column == "U_SSCEarly"
                || column == "U_SSCLate"
                || column == "U_SSCEqQt"
                || column == "U_SSCUdQt"
                || column == "U_SSCOvQt")
            {
                if (gd.GetProperty(column) != value) gd.SetProperty(column, value);
            }
            else
            {
                if (gd.GetProperty(column) != value) gd.SetProperty(column, value);
            }

        }

        private void SaveDataToDb(GeneralData gd, string column, DateTime value) // date
        {
            // The value comes from ConvertDate, so an unparsable date arrives as the OLE
            // Automation base date rather than as empty.
            if (gd.GetProperty(column) != value) gd.SetProperty(column, value);
        }

        /// <summary>
        /// Each dictionary maps a field of the DORBEFEN_Config record (key) to the UID of a user
        /// data source on the form (value). The dictionary a pair sits in decides the type it is
        /// saved as. The values in this one are passed on as strings without conversion, including
        /// yes/no flags, codes and formula texts.
        /// </summary>
        static readonly Dictionary<string, string> dicStrNoYN = new Dictionary<string, string>()
        {
            { "U_DfltProd", "DflPMnUds" }
            , { "U_ShowResourceMenu", "EnbRscMenu" }
            , { "U_BtchTmpl", "DflBTmUds" }
            , { "U_RefrMoFrm", "ReFMor" }
            , { "U_RevCode", "RevCode" }
            , { "U_RevName", "RevName" }
            , { "U_SrlTmpl", "DflSTmUds" }
            , { "U_UpdateRecEndAfterChangeReqDate", "UpRecDat"}
            , { "U_OptFreezeScheduling", "OpSchFr"}
            , { "U_DflMatExpr", "DflIFrUds" }
            , { "U_DflCoPExpr", "DflCFrUds" }
            , { "U_DflScrExpr", "DflSFrUds" }
            , { "U_Dflt_YieldFormula", "DflYield" }
            , { "U_Dflt_IYieldFormula", "DflIYield" }
            , { "U_Dflt_CYieldFormula", "DflCYield" }
            , { "U_Dflt_SYieldFormula", "DflSYield" }
            , { "U_DflPhaExpr", "DflPFrUds" }
            , { "U_BomSync", "BomSncUds" }
            , { "U_ProdOrdSync", "POrSncUds" }
            , { "U_UCSOL", "UCSOLUds" }
            , { "U_DURSO", "DURSOUds" }
            , { "U_MrpInSemiCr", "MInSCr" }
            , { "U_MrpInSemiMx", "MaxSCr" }
            , { "U_MrpCoProdItemCode", "MrpDImUds" }
            , { "U_Expiry","U_Expiry"}
            , { "U_Consume","U_Consume"}
            , { "U_ShelfTime", "U_ShelfT" }
            , { "U_GantResXFld", "GResUds" }
            , { "U_DflGanttPeriod", "GPerUds" }
            , {"U_EvalType", "EvalType" }
            , {"U_ManIssType", "ManIssType" }
            ,{"U_ManIssVis", "ManIssVis"}
            ,{"U_BackIssType","BackIssTyp"}
            ,{"U_BatchQueue","BatchQueue"}
            ,{"U_AABPOMth","AABPOMth"}
            ,{"U_OMSOAMth","OMSOAMth"}
            ,{"U_BackIssVis", "BackIssVis"}
            ,{"U_CPEvalType", "CPEType"}
            ,{"U_SCEvalType", "SCEType"}
            ,{"U_SapDfBS", "GIBtchStat"}
            ,{"U_SapDfQCS", "GIQCStat"}
            ,{"U_PFDfBS", "PFBtchStat"}
            ,{"U_PFDfQCS", "PFQCStat"}
            ,{"U_PstResConf", "PstResConf" }
            ,{"U_PostWiPVar", "PostWiPVar" }
            ,{"U_BatchCreate", "BCreate"}
            ,{"U_ProDocType","ProDocType"}
            ,{"U_ProCreateDocSchMOR","ProCrtMor"}
            ,{"U_SynchDueDate","SynchDDate"}
            // 2011-07-25 Bugzilla.499.START
            , {"U_SbcntCrtGrPO", "CrtGRPO" }
            , {"U_SbcntCnlGrPO", "CnlGRPO" }
            // 2011-07-25 Bugzilla.499.STOP
            ,{"U_EnDrpShip","DrShpDS"}
            // 2011-10-12 Bugzilla.654.START
            , { "U_MrpCreateVendorRow", "MrpDpPrVn"}
            // 2011-10-12 Bugzilla.654.STOP
            // 2011-11-14 Bugzilla.648.START
            , { "U_UseSapDtrmndPrice", "UseSPrice" }
            // 2011-11-14 Bugzilla.648.STOP
            , {"U_MrpLTPuDo", "MrpLTPuDo" }
            , {"U_MrpLTInTr", "MrpLTInTr" }
            //#Start FR PF31-1100
            , { "U_UseMultiFixVarCost", "UseMFxVrC" }
            //#End FR PF31-1100
            , {"U_EnableNewCosting","EnbNewCst"}
            , { "U_SaveCostingDataCsv", "SaveCstCsv" }
            , {"U_RestoreCostLogData", "SaveLog" }
            , { "U_EnableRefMorPlnCst", "EnbRfMrPC" }
            , { "U_RefreshMorPlnCosts", "RefMorPCs" }
            , { "U_DfltCostType", "DCDType" }
            , { "U_DfltCostPriceList", "DCDPL" }
            , { "U_EnableRCTUpdFor000", "EnbRCTUpd" }
            , { "U_RollbackAllRollUpIfFailed", "RollFaUds" }
            , { "U_EnableMultiTestRes", "QcEnMTRUds" }
            , { "U_ReleaseBatchesOnQCTestPass", "QcRelBaUds"}
            , { "U_BlockBatchesOnQCTestFail", "QcBlkBtUds" }
            , { "U_AutoCreateQCTestDocuments", "QcAutoUds" }
            , { "U_DefaultPropertyTestStatus", "QcDefStUds" }
            , { "U_MORStatusToCreateQCTestDocument", "QcMORStUds" }
            , { "U_MORStatusToCreateQCTestDocumentForOperations", "QcMOROpUds" }
            , { "U_UpdateQCTestProtocolsItemsProperties", "QcUpdTPUds" }
            , { "U_CopyQCRsltToBatch", "CpyTBUds" }
            , { "U_ForceReasonIfPropertyTestFailed", "QCForceRsn" }
            , { "U_EnableCreateClosedQCTests" , "QcEnClTUds" }
            , { "U_CreateOneQCTestWhileStatusChange" , "Qc1TestUds" }
            , { "U_PickRevisionBack", "U_RevBac" }
            , { "U_PickRevisionManual", "U_RevMan" }
            , { "U_AutoIssue","AutoIss"}
            , { "U_AutoReceipt","AutoRec" }
            , { "U_GenBatchPoint", "BCStat" }
            , { "U_PDCSuggestQty", "PDC_Qty"}
            , { "U_PDCReceiptMode", "PDC_RcpM" }
            , { "U_PDCIssueMode", "PDC_IssM" }
            , { "U_PDCWeightRangeMode", "PDCWRM" }
            , { "U_PDCConfirmEveryWeight", "PDCConEvW" }
            , { "U_GLockRT", "GLockRT" }
            , { "U_EpDateEval", "U_ExpTyp"}
            , { "U_AdvExpDetTmpl","U_ExpTmpl"}
            , { "U_PDCCusFiVi", "PDPDVE" }
            , { "U_PDWaySet", "PDWaySet" }
            , { "U_PDPaAfD", "PDCadtD" }
            , { "U_LPLBGant" , "RPLGL" }
            , {"U_DflCbMor","DflCbMor" }
            , {"U_LnkChMor", "LnkChMor" }
            , {"U_DsbCpRv","DsbCpRv"}
            , {"U_MrpHrItemCode", "MrpHImUds"}
            , { "U_DfltPurchaseCons", "ConsPur" }
            , { "U_DfltInventoryCons", "ConsInv" }
            , { "U_DfltProdCons", "ConsMor" }
            , { "U_MRPProcessingMethod", "MRPMthd" }
            , { "U_MRPDueTime", "SapMRPDue" }
            , { "U_HideSlsOrdrCntrls", "HideSlsOrd" }
            , { "U_HdRioRPB", "HdRioRPB" }
            , { "U_SumSemiFG", "SumSemiFG" }
            , { "U_UseDflSchMtdInSchBoard", "UseSchMiSB" }
            , { "U_UseRscBlc", "UseRscBlc" }
            , { "U_RelaGant", "RelaGant" }
            , { "U_DflSchMtd", "DflSchMtd" }
            , { "U_IssueResidualQuantity", "U_IsReQty" }
            , { "U_NoCorrectedFixedBackflush", "NoCFxBf" }
            , { "U_BackflDistribRulesFromHead", "HdDimBf" }
            , { "U_AskInBatchAlloc", "AskInAlloc" }
            , { "U_NoColorBatches", "NoColBtchs" }
            , { "U_AccSnapIso", "AccSnapIso" }
            , { "U_CopyClsfPickRcpt", "CopyClsfPR" }
            , { "U_AutoCalcRatio", "AutoRatio" }
            , {"U_AskInQCPoolCreation", "QcAskPlUds" }
            //2013-11-06 FR326.2.START
            , { "U_EnableAE", "EnbAEUds" }
            , { "U_AEAddress", "AEUrlUds" }
            , { "U_AEFormOpnMode", "AEOpnMdUds" }
            //2013-11-06 FR326.2.STOP
            , { "U_ForceClassIfCategoryIsSelected", "PMForceCls" }
            , { "U_OnlyItemsWithShortageTracking", "SHrepOiw" }
            , { "U_IncludeObsolDoc", "SHinObs" }
            , { "U_OnlyForShortageSrcWhs", "SHOnfsW" }
            , { "U_InPurRequest", "SHPurReq" }
            , { "U_InPurQuotat", "SHPurQut" }
            , { "U_InPurOrders", "SHPurOrd" }
            , { "U_InBlPurAgr", "SHBlPurA" }
            , { "U_InSalesQuot", "SHSalQut" }
            , { "U_InSalesOrd", "SHSalOrd" }
            , { "U_InBlSalAgr", "SHBlSaAg" }
            , { "U_InManOrd", "SHManOrd" }
            , { "U_InStockTrReq", "SHStTrRq" }
            , { "U_InRecOrdTrans", "SHRecOrT" }
            , { "U_InReservInv", "SHResInv" }

            , { "U_PDCFutureNotClosed", "PDCCTask" }
            , { "U_SetReSch", "SetReSch" }
            , { "U_PDCRaiseDown", "PDCRD" }
            , { "U_PDCPauseAfDown", "PDPaAfD" }
            , { "U_PDCClChi", "PDCClChi" }

            , { "U_SbSIssFromProd", "SbSIssFP" }
            , { "U_GetDaTfDb", "GetDaTfDb" }
            , { "U_PDCAtMOR", "PDCAtMOR" }
            , { "U_PDCAtBOM", "PDCAtBOM" }
            , { "U_PDCAtIDT", "PDCAtIDT" }

            , { "U_PDCMemo", "PDCMemo" }
            , { "U_SubOprQty", "oprQtyDS" }
            , { "U_PDCSNFWG", "PDCSNFWG" }
            , { "U_PDCIsFOE", "PDCIsFoe" }
            , { "U_PDCIsPWfI", "PDCIsPWfI" }
            , { "U_PDCSynchLines", "PDCSynLin" }
            , { "U_PDCBlockTimeType", "PDCBT"}
            , { "U_DflDropShip", "DflDSp" }

            , { "U_PDCForceTare", "PDCFrTr" }
            , { "U_PDCShowAllTasks", "PDCShAT" }
            //2011-07-18 FR201.START
            , { "U_DisRscOccupWrng", "PDCDrOW"}
            , {"U_PDCAirM","PDCAirM"}
            , {"U_PDCDOb","PDCDOb"}
            , {"U_PoExMoDlDt","PoExMoDlDt"}
            , {"U_DfltPrMod","DfltPrMod"}
            //2011-07-18 FR201.STOP
        };

        /// <summary>
        /// Values here go through Convert.ToInt32 with no empty check, so an empty source throws
        /// FormatException and the whole save fails. The before-handler rejects empty or "0" series
        /// for the three series fields.
        /// </summary>
        static readonly Dictionary<string, string> dicStrKind = new Dictionary<string, string>()
        {

            { "U_QcRscGrp", "QcRGrUds" }
            , { "U_QcItmGrp", "QcIGrUds" }
            , { "U_ProSrsPurReq", "SrsPrRq" }
            , { "U_ProSrsPurOrd", "SrsPrOr" }
            , { "U_ProSrsGoodsRcpPO", "SrsGRPo" }
            , { "U_PDCActType", "PDCActTyp" }
            , { "U_DfltPrty", "DfltPrty" }
            , { "U_PDCAct", "PDCAct" }
            , { "U_GanttMORLimit", "GanttLimit" }
        };

        /// <summary>
        /// Values here are saved as 0 when their source is empty. The two timeout fields are the
        /// ones the before-handler checks against each other.
        /// </summary>
        static readonly Dictionary<string, string> dicInt = new Dictionary<string, string>()
        {
            { "U_InspDays", "U_InspDays" }
            , { "U_ExpWarn", "U_ExpWarn" }
            , { "U_ConsWarn", "U_ConsWarn" }
            , { "U_CADimId", "CADimIdUds" }
            , { "U_InfoIssPrice", "IIP" }
            , { "U_TaskListID", "U_TlstId" }
            , { "U_PDCAL", "PDCAL" }
            , {"U_ADOConnTimeout", "ConnTmOut"}
            , {"U_ADOCommandTimeout","CommTmOut"}
        };

        /// <summary>
        /// The before-handler checks SSCTotal, which is not in this dictionary. The individual
        /// percentages below are saved with invariant parsing.
        /// </summary>
        static readonly Dictionary<string, string> dicFloat = new Dictionary<string, string>()
        {
            { "U_SSCCmpl", "SSCCmpl" }
            , {"U_SSCFQCT","SSCFQCT" }
            , {"U_SSCRet", "SSCRet" }
            , {"U_SSCOnTime","SSCOnTime" }
            , {"U_SSCEarly","SSCEarly" }
            , {"U_SSCLate","SSCLate" }
            , {"U_SSCEqQt","SSCEqQt" }
            , {"U_SSCUdQt","SSCUdQt" }
            , {"U_SSCOvQt","SSCOvQt" }

        };

        /// <summary>
        /// Both limits pass through ConvertDate in yyyyMMdd form in each direction.
        /// </summary>
        static readonly Dictionary<string, string> dicDateTime = new Dictionary<string, string>()
        {
            { "U_M_TIME_LimitFrom", "RepLimitFr"},
            { "U_M_TIME_LimitTo", "RepLimitTo"}
        };

        /// <summary>
        /// The reverse of SaveDataToDb(Form): fills the form's user data sources from the
        /// configuration through the same dictionaries, a date in the yyyyMMdd form.
        /// </summary>
        internal static void LoadDataFromDb(SAPbouiCOM.Form form, GeneralData gd)
        {
            // The dictionaries are read in the order listed. A source name that appears in more
            // than one dictionary would receive the value from the later one.
            var uds = form.DataSources.UserDataSources;
            foreach (var dic in new[] { dicStrNoYN, dicStrKind, dicInt, dicFloat, dicDateTime })
                foreach (var item in dic)
                {
                    object value = gd.GetProperty(item.Key);
                    // A DateTime becomes yyyyMMdd text. Any other value becomes invariant text, so
                    // a float 12.5 shows as "12.5" in every locale. A null property becomes an
                    // empty string.
                    uds.Item(item.Value).ValueEx = value is DateTime ? ConvertDate((DateTime)value) : Convert.ToString(value, CultureInfo.InvariantCulture);
                }
        }

        /// <summary>
        /// All field values are set on one GeneralData object and written with a single Update at
        /// the end. A failure on any field therefore stores none of them. The ref flag reports
        /// whether the new-costing source was "Y" on the form.
        /// </summary>
        private void SaveDataToDb(SAPbouiCOM.Form form, ref bool isNewCostingEnabledOnForm)
        {
            var dataSource = form.DataSources;
            var uds = dataSource.UserDataSources;

            try
            {
                var gs = GetGeneralService();
                var gd = GetGeneralData(gs);

                foreach (var item in dicStrNoYN)
                {
                    var f = uds.Item(item.Value);

                    try
                    {
                        // EnbNewCst is the source for U_EnableNewCosting; its form value is also
                        // handed back through the ref flag.
                        if (item.Value == "EnbNewCst")
                        {
                            isNewCostingEnabledOnForm = f.ValueEx == "Y";
                        }

                        SaveDataToDb(gd, item.Key, f.ValueEx);

                    }
                    finally
                    {
                        Memory.ReleaseComObject(f);
                    }

                }
                foreach (var item in dicStrKind)
                {
                    var f = uds.Item(item.Value);
                    try
                    {
                        // An empty source throws FormatException here, which the catch below
                        // wraps.
                        SaveDataToDb(gd, item.Key, Convert.ToInt32(f.ValueEx)); //Converts ValueEx to int => used method that always returns int, not nullable int
                    }
                    finally
                    {
                        Memory.ReleaseComObject(f);
                    }
                }
                foreach (var item in dicInt)
                {
                    var f = uds.Item(item.Value);
                    try
                    {
                        var valueString = f.ValueEx;
                        // This empty check is the difference between this loop and the dicStrKind
                        // loop.
                        if (!string.IsNullOrEmpty(valueString))
                        {
                            SaveDataToDb(gd, item.Key, Convert.ToInt32(valueString));
                        }
                        else
                        {
                            SaveDataToDb(gd, item.Key, 0); //saved as 0
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(f);
                    }
                }
                foreach (var item in dicFloat)
                {
                    var f = uds.Item(item.Value);
                    try
                    {
                        // Parsed with invariant culture, so a decimal point is expected. An empty
                        // or comma-formatted value throws and stops the save.
                        SaveDataToDb(gd, item.Key, float.Parse(f.ValueEx, CultureInfo.InvariantCulture.NumberFormat));
                    }
                    finally
                    {
                        Memory.ReleaseComObject(f);
                    }
                }
                foreach (var item in dicDateTime)
                {
                    var f = uds.Item(item.Value);
                    try
                    {
                        // Unparsable text is saved as the OLE Automation base date, not left
                        // empty.
                        var convertedDate = ConvertDate(f.ValueEx);
                        SaveDataToDb(gd, item.Key, convertedDate);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(f);
                    }
                }
                // This is the only write to the database. Menu batch actions from the string
                // overload have already run by this point.
                gs.Update(gd);
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception. OnFormDataUpdateAfter
                // catches the wrapper and displays it.
                Exception ex2 = new Exception("Saving data to DORBEFEN_CONFIG table failed.", ex);
                throw ex2;
            }
            finally
            {
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(dataSource);
            }
        }

        /// <summary>
        /// Only exact yyyyMMdd text parses, for example eight digits with no separators. Empty or
        /// malformed text leaves MinValue, which is replaced by FromOADate(0), the OLE Automation
        /// base date.
        /// </summary>
        internal static DateTime ConvertDate(string date)
        {
            DateTime dt = DateTime.MinValue;
            DateTime.TryParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);

            return dt != DateTime.MinValue ? dt : DateTime.FromOADate(0);
        }

        internal static string ConvertDate(DateTime date)
        {
            // Produces the same yyyyMMdd form that ConvertDate(string) accepts, so a valid date
            // makes the round trip unchanged.
            return date.ToString("yyyyMMdd");
        }
    }
}
