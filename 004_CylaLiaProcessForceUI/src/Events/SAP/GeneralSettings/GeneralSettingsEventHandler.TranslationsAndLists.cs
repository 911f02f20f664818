/*
 * Fills the general settings form with translated captions and combo-box lists, and can add new
 * positioned items to a form. SetTranslations writes captions into tabs, labels, check boxes,
 * option buttons and one button, each found by item ID. SetQcGroups and
 * SetCostAccountingDimensions fill combo boxes with rows read through QueryManager from OITB and
 * ODIM. SetProcurementRelatedSeries loads document series into combos and sets how they display.
 * Each method that takes a Form gets its COM wrappers from form.Items and passes them to
 * Memory.ReleaseComObject in finally blocks, inner wrappers before the Items collection.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    partial class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets the captions in four dictionary-driven passes, one per control kind, and then sets
        /// a single button caption. Each dictionary maps an item ID on the form to caption text.
        /// Because every pass runs inside one try, an exception stops all later captions from being
        /// applied, but the finally still releases items.
        /// </summary>
        private void SetTranslations(Form form)
        {
            // Tab captions, keyed by item ID. The "PDC" tab gets the literal text "PDC" instead of
            // a translated message. All keys must be unique, because the collection initializer
            // calls Add, which throws on a duplicate key.
            Dictionary<string, string> tabCaptions = new Dictionary<string, string>
            {
                { "PrcFrcTab" ,Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_ProcessForceTab") },
                { "PFrGenTab", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_GeneralTab") },
                { "PFInvTab", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_InventoryTab") },
                { "PFrMOrTab", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_ManufacturingOrdersTab") },
                { "PFrMrpTab", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_MrpTab") },
                { "PFrQcTab", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_QcTab")},
                { "PFrCstTab", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_CostingTab")},
                { "SubTab", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_SubcontractingTab")},
                { "PDC", "PDC"},
                { "SupScTab", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_SupplierScoreCardTab")},
                { "AE", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_AETab")},
                { "PFrPmTab", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_PmTab")},
                 { "ShRepTab", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_ShortageReportTab")}

            };
            // Label captions. Some entries use Translation.GetTranslatedSAPMessage and others use
            // Translation.GetTranslatedMessage, so each key is paired with the lookup its text
            // needs.
            Dictionary<string, string> staticTexts = new Dictionary<string, string>
            {
                { "DflBTmLbl" ,Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_BatchTemplate") },
                { "DflSTmLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_SerialNoTemplate") },
                { "DflFrmLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_Formula") },
                { "srcDmdLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_SrcAndDmnLabel") },
                { "DflIFrLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_ItemsFormula") },
                { "NotLogLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_NotifAfterLogin") },
                { "PdcAttLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_AttachmentFrom") },
                { "DflCFrLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_CoproductsFormula") },
                { "DflSFrLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_ScrapFormula") },
                { "DflPFrLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_PhantomsFormula") },
                { "MrpCprLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_MrpCoproducts") },
                { "MrpDImLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_MrpCoproductsItemCode") },
                { "QcRGrLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_QcResourceGroup") },
                { "QcIGrLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_QcItemGroup") },
                { "CADimIdLbl", Translation.GetTranslatedSAPMessage("CT_CA_CostAccounting_DimensionId") },
                { "PrDcTpLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_CostAccounting_ProcurementDocumentTypeLabel") },
                { "SPRLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_CostAccounting_PurchaseRequestSeriesLabel") },
                { "SPOLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_CostAccounting_PurchaseOrderSeriesLabel") },
                { "SynchDDT", Translation.GetTranslatedMessage("DORBEFEN_SynchronizeDueDateTypeStaticText") },
                { "DfltPrtyT", Translation.GetTranslatedMessage("DORBEFEN_DefaultPriorityForProductionStaticText") },
                { "MrpOSLbl", Translation.GetTranslatedMessage("DORBEFEN_MRP_OtherSettings") },
                { "ConsRecLbl", Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_MRPConsolidateRecommendationsStaticText") },
                { "DfSPDLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_CostAccounting_DefaultSeriesForProcurementDocumentsLabel") },
                { "SncPorLbl", Translation.GetTranslatedMessage("DORBEFEN_MRP_SynchronizationConfigurationLabel") },
                { "MORStatLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_MORStateQCTestDocument") },
                { "DefStPrLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_DefaultPropertyTestStatus") },
                { "RefMorLbl", Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_RefreshPlannedCosts") },
                { "DCDTypeLbl", Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_DefaultCostingDetailsType") },
                { "DCDPLLbl", Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_DefaultCostingDetailsPriceList") },
                { "AEUrlLbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_AEUrl") },
                { "AEOPMlbl", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_AEOpenFormMode") }
            };

            // Check box captions, filled the same way as the label captions. Adding a check box
            // means adding a key here that matches an item ID on the form.
            Dictionary<string, string> checkboxes = new Dictionary<string, string>
            {
                { "DflPMnCbx", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_EnableProductionMenu") },
                { "RscMenuCbx", Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_EnableResourcesMenu") },
                { "BomSncCbx", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_BomSync") },
                { "POrSncCbx", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_ProdOrderSync") },
                { "UCSOLCbx", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_ForbidChangingSalesOrderLines") },
                { "DURSOCbx", Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_DontUpdateReferencesOnSalesOrder") },
                { "ProCrtCbx", Translation.GetTranslatedSAPMessage("DORBEFEN_CostAccounting_CreateProcurementDocumentAfterSchedulingManufacturingOrderCheckBox") },
                { "MrpDPVCbx", Translation.GetTranslatedMessage("DORBEFEN_DuplicatePurchaseDocumentsForItemVendorsCheckBox") },
                { "UseSPrcCbx", Translation.GetTranslatedMessage("DORBEFEN_UseSapDeterminedPriceForMrpCheckBox") },
                { "MrpLTPDCbx", Translation.GetTranslatedMessage("DORBEFEN_IncludeLeadTimeForPurchaseDocumentCheckBox") },
                { "MrpLTITCbx", Translation.GetTranslatedMessage("DORBEFEN_IncludeLeadTimeForInventoryTransferCheckBox") },
                { "UsMFxVrCbx", Translation.GetTranslatedMessage("DORBEFEN_UseMultistructureFixedVariableCostCheckBox") },
                { "HdSlOrdCbx", Translation.GetTranslatedMessage("DORBEFEN_HideControlsOnSalesOrderFormCheckBox") },
                { "SvCsCvCbx", Translation.GetTranslatedMessage("DORBEFEN_SaveCostingCalculationResultsInCsvFilesCheckBox") },
                { "SaveLogCbx", Translation.GetTranslatedMessage("DORBEFEN_SaveLogDataDuringItemCostingRestorationCheckBox") },
                { "EnbRCTUCbx", Translation.GetTranslatedMessage("DORBEFEN_EnableResourceCostingEditingFor000CostCategoryCheckBox") },
                { "EnbMTRCbx", Translation.GetTranslatedMessage("DORBEFEN_EnableMultipleTestResultsCheckBox") },
                { "RsBQCPCbx", Translation.GetTranslatedMessage("DORBEFEN_ReleaseBatchesOnQCTestPassCheckBox") },
                { "BlockBtCbx", Translation.GetTranslatedMessage("DORBEFEN_BlockBatchesOnQCTestFailCheckBox") },
                { "AutoCrCbx", Translation.GetTranslatedMessage("DORBEFEN_AutoCreateQCTestDocumentsCheckBox") },
                { "UpdTPrtCbx", Translation.GetTranslatedMessage("DORBEFEN_UpdateQCTestProtocolItemsPropertiesCheckBox") },
                { "CpyTBCbx", Translation.GetTranslatedMessage("DORBEFEN_CopyQCTestRsltToBatchCheckBox") },
                { "FrceRsnCbx", Translation.GetTranslatedMessage("DORBEFEN_ForceReasonIfPropertyTestFailedCheckBox") },
                { "QcEnClTCbx", Translation.GetTranslatedMessage("DORBEFEN_EnableCreateClosedQCTestsCheckBox") },
                { "OpQtyCbx", Translation.GetTranslatedMessage("DORBEFEN_OperationQuantityCheckBox") },
                { "ConsPurCbx", Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_MRPConsolidatePurchaseDocumentsCheckBox") },
                { "ConsInvCbx", Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_MRPConsolidateInventoryDocumentsCheckBox") },
                { "ConsMorCbx", Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_MRPConsolidateProductionDocumentsCheckBox") },
                { "CpClPRCbx", Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_CopyClassificationDuringPickReceiptCheckBox") },
                { "AutRtioCbx", Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_AutomaticallyCalculateRatioCheckBox") },
                { "EnbAECbx",Translation.GetTranslatedSAPMessage("DORBEFEN_GeneralSettings_EnableAE") },
                { "AskPoolCbx", Translation.GetTranslatedMessage("DORBEFEN_AskDuringCreationQCTestFromQCPoolProtocolCheckBox") },
                {"UpRecDat", Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_UpdateRecomDates") },
                {"OpSchFr", Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_OptimizeFreezeScheduling") }
            };

            // Option button captions for the two option buttons on the form.
            Dictionary<string, string> radioButtons = new Dictionary<string, string>
            {
                {"PrOpt",Translation.GetTranslatedSAPMessage("DORBEFEN_CostAccounting_PurchaseRequestOption")},
                {"PoOpt",Translation.GetTranslatedSAPMessage("DORBEFEN_CostAccounting_PurchaseOrderOption")}
            };

            // A single Items wrapper is shared by all four loops and by the button block. It is
            // released only in the outer finally, after every caption has been set.
            Items items = form.Items;

            try
            {
                #region set text
                #region tab captions
                // Looks up each key with items.Item and casts the item's Specific to Folder. The
                // loops for the other control kinds repeat this pattern with StaticText, CheckBox
                // and OptionBtn.
                foreach (KeyValuePair<string, string> pair in tabCaptions)
                {
                    Item item = items.Item(pair.Key);
                    // If the item is not a Folder, the as-cast yields null and the Caption
                    // assignment throws. The inner finally still releases both wrappers before the
                    // exception leaves the method.
                    Folder specific = item.Specific as Folder;

                    // The inner finally releases the Specific wrapper and then the Item wrapper
                    // for every entry. This means one failing caption does not leave the
                    // references for that entry unreleased.
                    try
                    {
                        specific.Caption = pair.Value;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(specific);
                        Memory.ReleaseComObject(item);
                    }
                }
                #endregion

                #region static text labels
                foreach (KeyValuePair<string, string> pair in staticTexts)
                {
                    Item item = items.Item(pair.Key);
                    StaticText specific = item.Specific as StaticText;

                    try
                    {
                        specific.Caption = pair.Value;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(specific);
                        Memory.ReleaseComObject(item);
                    }
                }
                #endregion

                #region static checkboxes
                foreach (KeyValuePair<string, string> pair in checkboxes)
                {
                    Item item = items.Item(pair.Key);
                    CheckBox specific = item.Specific as CheckBox;

                    try
                    {
                        specific.Caption = pair.Value;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(specific);
                        Memory.ReleaseComObject(item);
                    }
                }
                #endregion

                #region static radiobuttons
                foreach (KeyValuePair<string, string> pair in radioButtons)
                {
                    Item item = items.Item(pair.Key);
                    OptionBtn specific = item.Specific as OptionBtn;

                    try
                    {
                        specific.Caption = pair.Value;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(specific);
                        Memory.ReleaseComObject(item);
                    }
                }
                #endregion

                #region buttons
                {
                    {
                        // The one Button caption is not taken from a dictionary. It is looked up
                        // by its fixed ID, and its caption and release are handled inline.
                        Item item = items.Item("CompCnfBtn");
                        Button specific = item.Specific as Button;

                        try
                        {
                            specific.Caption = Translation.GetTranslatedMessage("DORBEFEN_GeneralSettings_BranchComponentsConfigurationButtonCaption");
                        }
                        finally
                        {
                            Memory.ReleaseComObject(specific);
                            Memory.ReleaseComObject(item);
                        }
                    }
                }


                #endregion

                #endregion
            }
            finally
            {
                // Released last, because every Item wrapper in the loops was obtained through this
                // collection.
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Reads the code and name of every row in OITB and adds each row as a valid value to both
        /// QC combo boxes, so the two combos list the same entries. New rows are added after
        /// whatever valid values the combos already hold.
        /// </summary>
        private void SetQcGroups(Form form)
        {
            Items items = form.Items;
            Item resourceGroupItem = items.Item("QcRGrCmb");
            Item itemGroupItem = items.Item("QcIGrCmb");
            
            // Both casts run before the try. If either item is missing or is not a ComboBox,
            // nothing has yet reached the finally that releases the wrappers.
            var specificRes = resourceGroupItem.Specific as ComboBox;
            var specificItem = itemGroupItem.Specific as ComboBox;
            try
            {
                QueryManager qm =
                    new QueryManager()
                    {
                        SimpleTableName = "OITB"
                    };
                // Selects only the two columns that the loop reads back by name, ItmsGrpCod and
                // ItmsGrpNam.
                qm.SetSimpleResultFields("ItmsGrpCod", "ItmsGrpNam");
                // The using block disposes the result set on every exit, including the early
                // return below.
                using (var rst = qm.ExecuteSimpleParameters(""))
                {
                    int recCount = rst.RecordCount;
                    // With no rows, the method returns with both combos unchanged. The finally
                    // still releases all five wrappers.
                    if (recCount == 0)
                    {
                        return;
                    }

                    // Walks the result set by count, calling MoveNext once per row. For example, a
                    // RecordCount of 3 reads rows 0, 1 and 2 and adds three entries to each combo.
                    for (int recIterator = 0; recIterator < recCount; recIterator++)
                    {
                        // The code is converted with ToString, while the name is used as the field
                        // returns it. Both become the value and the description of the entry added
                        // to each combo.
                        string itmsGrpCod = rst.Fields.Item("ItmsGrpCod").Value.ToString();
                        string itmsGrpNam = rst.Fields.Item("ItmsGrpNam").Value;
                        specificRes.ValidValues.Add(itmsGrpCod, itmsGrpNam);
                        specificItem.ValidValues.Add(itmsGrpCod, itmsGrpNam);
                        rst.MoveNext();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the query or while adding values is rethrown under a fixed
                // message. The original exception is kept as the inner exception.
                throw new Exception("Retrieving Material Group data failed.", e);
            }
            finally
            {
                // Releases the ComboBox wrappers first, then the Item wrappers, then Items, in
                // reverse order of how they were obtained.
                Memory.ReleaseComObject(specificItem);
                Memory.ReleaseComObject(specificRes);
                Memory.ReleaseComObject(itemGroupItem);
                Memory.ReleaseComObject(resourceGroupItem);
                Memory.ReleaseComObject(items);
            }
        }
        /// <summary>
        /// Loads document series into three combos with ValidValues.LoadSeries in view mode, and
        /// sets all four combos, including RefMorCmb, to show descriptions only. Each combo gets
        /// its own try, so a failure on one does not stop the others.
        /// </summary>
        private void SetProcurementRelatedSeries(Form form)
        {
            Items items = form.Items;
            Item PurchaseRequest = items.Item("SPRCmb");
            var specificPurchaseRequest = PurchaseRequest.Specific as ComboBox;
            // The ValidValues wrapper is fetched before the try so that the finally can release it
            // together with the ComboBox and the Item.
            ValidValues ValidValuesPurchaseRequest = specificPurchaseRequest.ValidValues;
            try
            {
                // The first argument is the object type code as given. It selects which document
                // series LoadSeries puts into the combo.
                ValidValuesPurchaseRequest.LoadSeries("1470000113", BoSeriesMode.sf_View);
                specificPurchaseRequest.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            catch
            {

            }
            finally
            {
                // Releases only the wrappers for this combo. Items stays alive because the next
                // blocks still need it.
                Memory.ReleaseComObject(ValidValuesPurchaseRequest);
                Memory.ReleaseComObject(specificPurchaseRequest);
                Memory.ReleaseComObject(PurchaseRequest);
            }

            // Same steps as above for SPOCmb, with object type code "22". Any error from
            // LoadSeries or ExpandType is swallowed by the empty catch.
            Item PurchaseOrder = items.Item("SPOCmb");
            var specificPurchaseOrder = PurchaseOrder.Specific as ComboBox;
            ValidValues ValidValuesPurchaseOrder = specificPurchaseOrder.ValidValues;
            try
            {
                ValidValuesPurchaseOrder.LoadSeries("22", BoSeriesMode.sf_View);
                specificPurchaseOrder.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            catch
            {

            }
            finally
            {
                Memory.ReleaseComObject(ValidValuesPurchaseOrder);
                Memory.ReleaseComObject(specificPurchaseOrder);
                Memory.ReleaseComObject(PurchaseOrder);
            }

            // Same steps for SGRPoCmb, with object type code "20".
            Item SyncPurchOrd = items.Item("SGRPoCmb");
            var specificSyncPurchOrd = SyncPurchOrd.Specific as ComboBox;
            ValidValues ValidValuesSyncPurOrd = specificSyncPurchOrd.ValidValues;
            try
            {
                ValidValuesSyncPurOrd.LoadSeries("20", BoSeriesMode.sf_View);
                specificSyncPurchOrd.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            catch
            {

            }
            finally
            {
                Memory.ReleaseComObject(ValidValuesSyncPurOrd);
                Memory.ReleaseComObject(specificSyncPurchOrd);
                Memory.ReleaseComObject(SyncPurchOrd);
            }

            // For RefMorCmb only the ExpandType is set; no series is loaded. Its ValidValues
            // wrapper is fetched only so it can be released.
            Item refresh_rec = items.Item("RefMorCmb");
            var specific_refresh_rec = refresh_rec.Specific as ComboBox;
            ValidValues ValidValues_refresh_rec = specific_refresh_rec.ValidValues;
            try
            {
                specific_refresh_rec.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            catch
            {

            }
            finally
            {
                Memory.ReleaseComObject(ValidValues_refresh_rec);
                Memory.ReleaseComObject(specific_refresh_rec);
                Memory.ReleaseComObject(refresh_rec);
                // Items is released here, in the last block's finally, because every earlier block
                // obtained its Item from it.
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Replaces the valid values of CADimIdCmb with one entry per row of ODIM. DimCode becomes
        /// the value and DimDesc the description, so calling it again rebuilds the list instead of
        /// adding to it.
        /// </summary>
        private void SetCostAccountingDimensions(Form form)
        {
            var items = form.Items;
            var item = items.Item("CADimIdCmb");
            var specific = item.Specific as ComboBox;
            var validValues = specific.ValidValues;
            try
            {
                // Removes index 0 once for each existing entry. Each removal shifts the next entry
                // to index 0. With a Count of 3, i runs 2, 1, 0 and three removals empty the list.
                for (int i = validValues.Count - 1; i >= 0; i--) validValues.Remove(0, BoSearchKey.psk_Index);
                var qm = new QueryManager();
                qm.SimpleTableName = "ODIM";
                qm.SetSimpleResultFields("DimCode", "DimDesc");
                // The result set is disposed by the using block even if adding a value throws.
                using (var rst = qm.ExecuteSimpleParameters(""))
                {
                    var recCount = rst.RecordCount;
                    // With no rows, the combo is left empty after the clearing step.
                    if (recCount > 0)
                    {
                        for (int recIterator = 0; recIterator < recCount; recIterator++)
                        {
                            // Reads each row's DimCode and DimDesc by column name and advances
                            // with MoveNext. For example, two rows yield two entries in query
                            // order.
                            validValues.Add(rst.Fields.Item("DimCode").Value, rst.Fields.Item("DimDesc").Value);
                            rst.MoveNext();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the same message and keeps the original exception as the inner
                // exception. The finally below releases the wrappers either way.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                // Releases ValidValues, ComboBox, Item and then Items, innermost first.
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(specific);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Adds an item of the given type under uniqueId and sets its size, position, pane range,
        /// editability and visibility. The returned Item is not released here, so the caller holds
        /// that reference.
        /// </summary>
        private SAPbouiCOM.Item CreateItem(SAPbouiCOM.Items items, BoFormItemTypes type, string uniqueId, int left, int top, int height, int width, int fromPane, int toPane, bool enabled, bool visible)
        {
            var item = items.Add(uniqueId, type);
            // For folder items only, AffectsFormMode is set to false. Clicking such a tab then
            // does not change the form's mode.
            if (type == BoFormItemTypes.it_FOLDER)
            {
                item.AffectsFormMode = false;
            }
            item.Left = left;
            item.Top = top;
            item.Height = height;
            item.Width = width;
            item.FromPane = fromPane;
            item.ToPane = toPane;
            // Editability is set through an auto-managed attribute. The bool is turned into 1 for
            // enabled and 0 for disabled and cast to BoModeVisualBehavior; -1 is passed as given
            // for the mode argument.
            item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, (BoModeVisualBehavior)(enabled ? 1 : 0));
            item.Visible = visible;
            // Visibility is applied last, after the geometry and pane range are set.
            return item;
            
        }
    }
}
