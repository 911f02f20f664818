/*
 * Declares, as string constants, the identifiers one SAPbouiCOM form is built around: its form
 * type, the relative path of its XML definition, the unique IDs of its items, the names of its
 * user data sources and the IDs of its choose-from-lists. There are no methods, fields or state
 * here; code elsewhere reads these names and does the lookups itself. Controls,
 * DataSources.UserDataSources and ChooseFromLists hold separate sets of strings. Some control
 * values are the same text as a data source value, while many related pairs differ, so each set
 * has to be kept in step with whatever defines those items and sources.
 */
using System.Data.Common;
using CylaLia.Core;
using CylaLia.Core.Forms;
using CylaLia.Core.Resources;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.BaseClasses;
using CylaLia.ProcessForce.API.BOWrappers;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Globals.UDF;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.SAP;
using SAPbobsCOM;
using SAPbouiCOM;
using File = System.IO.File;
using Path = System.IO.Path;

namespace CylaLia.ProcessForce.UI.Forms.SAP.GeneralSettings
{
    /// <summary>
    /// Has no access modifier, so the class is internal, and its public constants can only be
    /// reached from inside the assembly. Every member is a const, so the compiler copies each
    /// literal into the code that reads it. After changing a value, everything that uses it must be
    /// rebuilt, or the old text keeps being used.
    /// </summary>
    class GeneralSettingsForm
    {
        /// <summary>
        /// Held as a string, not a number, so any match against it compares text. "138" and "0138"
        /// are different keys.
        /// </summary>
        public const string FormTypeEx = "138";
        /// <summary>
        /// A relative path with forward slashes, and the verbatim @ does nothing here because the
        /// text has no backslash or quote. Where the path is rooted depends on the code that loads
        /// it, not on this constant.
        /// </summary>
        public const string FormXmlDefinitionPath = @"UI/Forms/SAP/GeneralSettings/DORBEFEN_GeneralSettingsForm.xml";

        /// <summary>
        /// Item unique IDs for the form, grouped by tab. Two styles appear: pure digit strings at
        /// the top, and short letter-based codes after them. Both are plain strings, and a lookup
        /// finds an item only by its exact text.
        /// </summary>
        internal class Controls
        {
            /// <summary>
            /// These first eight IDs are digit strings, unlike every other value in this class.
            /// They still compare as text, so "1" and "01" would be different items.
            /// </summary>
            public const string OkButton = "1";
            public const string CancelButton = "2";
            public const string BusinessPartnersTab = "45";
            public const string BudgetTab = "103";
            /// <summary>
            /// The longest digit ID here, nine characters. Like the others it is matched as a whole
            /// string, with no numeric meaning in code.
            /// </summary>
            public const string CostAccountingTab = "540002041";
            public const string GeneralLeftLineRectangle = "17";
            public const string GeneralRightLineRectangle = "18";
            public const string GeneralBottomLineRectangle = "33";

            /// <summary>
            /// The outer tab and its two rectangles have their own IDs, separate from the sub-tab
            /// IDs that follow.
            /// </summary>
            public const string ProcessForceTab = @"PrcFrcTab";
            public const string ProcessForceRectangle = @"PrcFrcRct";
            public const string ProcessForceInternalRectangle = @"PFcIntRct";

            #region General
            /// <summary>
            /// Sub-tab IDs. More tab IDs sit in later regions: SubcontractingTab,
            /// SupplierScoreCardTab, AETab, PmTab and ShortageReportTab. Any code that walks all
            /// the tabs has to take those into account as well.
            /// </summary>
            public const string GeneralTab = @"PFrGenTab";
            public const string InventoryTab = @"PFInvTab";
            public const string LicensePlatesTab = @"PFrLcpTab";
            public const string ManufacturingOrdersTab = @"PFrMOrTab";
            public const string MrpTab = @"PFrMrpTab";
            public const string QcTab = @"PFrQcTab";
            public const string CostingTab = @"PFrCstTab";

            public const string EnableStandardProductionFunctionalityCheckBox = @"DflPMnCbx";
            public const string EnableStandardResourcesMenuCheckBox = @"RscMenuCbx";
            /// <summary>
            /// The names say receipt and issue, but the control values ("autorecpt", "autoIssue")
            /// do not match the data source values ("AutoRec", "AutoIss"), so the two sets cannot
            /// be derived from one another.
            /// </summary>
            public const string AutoReceiptCheckBox = @"autorecpt";
            public const string AutoIssueCheckBox = @"autoIssue";
            /// <summary>
            /// "SetReSch" is also the value of UserDataSources.ReschedulingSetup. A text search for
            /// it finds both, but changing one constant does not change the other.
            /// </summary>
            public const string ReschedulingSetup = @"SetReSch";
            /// <summary>
            /// The same text, "GLockRT", is UserDataSources.GantLockRegisteredMors, which is
            /// declared under the PDC region there, not under General.
            /// </summary>
            public const string LockGantMORS = @"GLockRT";
            /// <summary>
            /// The two Gantt rows each have a label ID and a combo ID. Their data sources are
            /// "GResUds" and "GPerUds", which are not formed from these values.
            /// </summary>
            public const string DisplayOnTheGanttStaticText = @"gntlbl";
            public const string DefaultGanttPeriodLabel = @"gntprlbl";
            public const string DisplayOnTheGanttComboBox = @"gntresedx";
            public const string DefaultGanttPeriodComboBox = @"gntdflprd";
            /// <summary>
            /// These four have no @ prefix. That makes no difference, because none of the values
            /// holds a backslash or quote.
            /// </summary>
            public const string RevCodeLbl = "rcdlbl";
            public const string RevCodeEditText = "rcdet";
            public const string RevNameLbl = "rnmlbl";
            public const string RevNameEditText = "rnmet";
            /// <summary>
            /// Each of these four values is the same text as the data source constant with the same
            /// name in UserDataSources.
            /// </summary>
            public const string ShowPlBoardOnStart = "RPLGL";
            public const string DefaultValueForCheckBoxMor = "DflCbMor";
            public const string AutoSelectLinkedChildsMor = "LnkChMor";
            public const string DisableCopyRevisionItem = "DsbCpRv";
            /// <summary>
            /// The values ("HdSlOrdCbx", "HdRiRpCbx") differ from their data sources ("HideSlsOrd",
            /// "HdRioRPB"), so the pairing exists only through the names.
            /// </summary>
            public const string HideControlsOnSalesOrderFormCheckBox = @"HdSlOrdCbx";
            public const string HideResourceInformationOnPlanningBoardCheckBox = @"HdRiRpCbx";

            /// <summary>
            /// A label and edit-text pair for each end of the range. The matching data sources are
            /// "RepLimitFr" and "RepLimitTo".
            /// </summary>
            public const string HANAReportsLimitDateFromLabel = @"LimDtFrLbl";
            public const string HANAReportsLimitDateFromEditText = @"LimDtFrEt";
            public const string HANAReportsLimitDateToLabel = @"LimDtToLbl";
            public const string HANAReportsLimitDateToEditText = @"LimDtToEt";

            /// <summary>
            /// Both values are the same text as UserDataSources.UpdateRecomDates and
            /// UserDataSources.OptimizeFreezeScheduling.
            /// </summary>
            public const string UpdateRecomDates = @"UpRecDat";
            public const string OptimizeFreezeScheduling = @"OpSchFr";
            
            /// <summary>
            /// Each timeout has its own label and edit text ("ConnTmLbl"/"ConnTmEt" and, below,
            /// "CommTmLbl"/"CommTmEt"). The data sources are "ConnTmOut" and "CommTmOut", a
            /// different pattern from these values.
            /// </summary>
            public const string SQLConnectionTimeoutLabel = @"ConnTmLbl";
            public const string SQLConnectionTimeoutEditText = @"ConnTmEt";

            public const string SQLCommandTimeoutLabel = @"CommTmLbl";
            public const string SQLCommandTimeoutEditText = @"CommTmEt";

            /// <summary>
            /// The checkbox and the status control go together. Their data sources are "BCreate"
            /// and "BCStat".
            /// </summary>
            public const string BatchNumberCreatedAtProductionStartCheckBox = @"BCrteCbx";
            public const string BatchNumberCreatedAtMorStatus = @"BCrtecom";

            //Inventory Tab
            public const string DefaultBatchTemplateStaticText = @"DflBTmLbl";
            /// <summary>
            /// The link button and edit text share the "DflBTm" stem with the label above, each
            /// with a different suffix. The choose-from-list for this field is declared separately
            /// as ChooseFromLists.BatchTemplate.
            /// </summary>
            public const string DefaultBatchTemplateLinkButton = @"DflBTmLnk";
            public const string DefaultBatchTemplateEditText = @"DflBTmTbx";

            /// <summary>
            /// Same stem-plus-suffix pattern as the batch template group, here with "DflSTm". Its
            /// choose-from-list ID is ChooseFromLists.SerialNoTemplate.
            /// </summary>
            public const string DefaultSerialNoTemplateStaticText = @"DflSTmLbl";
            public const string DefaultSerialNoTemplateLinkButton = @"DflSTmLnk";
            public const string DefaultSerialNoTemplateEditText = @"DflSTmTbx";

            /// <summary>
            /// The two date checkboxes line up with the data sources "U_Expiry" and "U_Consume",
            /// whose values carry a U_ prefix that these control IDs do not.
            /// </summary>
            public const string ExpiryDateCheckBox = @"ExpDateCbx";
            public const string ConsumeDateCheckBox = @"ConDateCbx";

            /// <summary>
            /// Each warning, shelf-time and inspection-days value appears as a label and edit-text
            /// pair. The matching data source values all begin with U_.
            /// </summary>
            public const string ExpiryWarningStaticText = @"wpexLbl";
            public const string ExpiryWarningEditText = @"wpexEdt";

            public const string ConsumeWarningStaticText = @"wpcoLbl";
            public const string ConsumeWarningEditText = @"wpcoEdt";

            public const string ShelfTimeStaticText = @"ShelfLbl";
            public const string ShelfTimeEditText = @"ShelfEdt";

            public const string InspectionDaysStaticText = @"InsLbl";
            public const string InspectionDaysEditText = @"InsEdt";


            /// <summary>
            /// Each setting in this block has a static-text ID and a combo-box ID: issue types,
            /// receipt statuses, visibilities and QC statuses. Their data sources follow a separate
            /// naming scheme.
            /// </summary>
            public const string ManualIssueTypeStaticText = @"manIsTL";
            public const string ManualIssueTypeComboBox = @"manIsCbx";

            public const string BackflushIssueTypeStaticText = @"bacIsTL";
            public const string BackflushIssueTypeComboBox = @"bacIsCbx";

            public const string SapReceiptDocumentsDefaultStatusStaticText = @"GRBSLBl";
            public const string SapReceiptDocumentsDefaultStatusComboBox = @"GRBSCbx";

            public const string ProcessForceReceiptDocumentsDefaultStatusStaticText = @"PFBSLBl";
            public const string ProcessForceReceiptDocumentsDefaultStatusComboBox = @"PFBSCbx";

            public const string ManualIssueVisibilityStaticText = @"manisVil";
            public const string ManualIssueVisibilityComboBox = @"manisVi";

            public const string BackflushIssueVisibilityStaticText = @"bacisVil";
            public const string BackflushIssueVisibilityComboBox = @"bacisVi";

            public const string SapReceiptDocumentsDefaultQualityControlStatusStaticText = @"GRQALBl";
            public const string SapReceiptDocumentsDefaultQualityControlStatusComboBox = @"GRQACbx";

            public const string ProcessForceReceiptDocumentsDefaultQualityControlStatusStaticText = @"PFQALBl";
            public const string ProcessForceReceiptDocumentsDefaultQualityControlStatusComboBox = @"PFQACbx";

            /// <summary>
            /// These three values end in "Cbx", even though the constant names end in EditText.
            /// Code finds the item by the value alone.
            /// </summary>
            public const string BatchQueueStaticText = @"BQTLbl";
            public const string BatchQueueEditText = @"BQTCbx";

            public const string AutoAllocationBatchPickOrderMethodStaticText = @"AABPOLbl";
            public const string AutoAllocationBatchPickOrderMethodEditText = @"AABPOCbx";

            public const string OnMaterialSelectionOverwriteActionStaticText = @"OMSOALbl";
            public const string OnMaterialSelectionOverwriteActionEditText = @"OMSOACbx";

            /// <summary>
            /// Type combo, template edit, their labels and a link. The template has its own
            /// choose-from-list, ChooseFromLists.ExpiryTemplate, and its data sources are
            /// "U_ExpTyp" and "U_ExpTmpl".
            /// </summary>
            public const string ExpiryDateTypeCombo = @"ExpEval";
            public const string ExpiryDateTemplateEdit = @"ExpETmp";
            public const string ExpiryDateTypeLabel = "ExEvalLbl";
            public const string ExpiryDateTemplateLabel = "ExETLbl";
            public const string ExpiryDateTemplateLink = "ExETnk";

            /// <summary>
            /// "Revman" and "Revback" line up with the data sources "U_RevMan" and "U_RevBac". Only
            /// the names tie them together.
            /// </summary>
            public const string RevisionBasedPickingManual = "Revman";
            public const string RevisionBasedPickingbackflush = "Revback";
            /// <summary>
            /// Eight checkboxes close the General block. Apart from the snapshot and
            /// header-dimension pair, their values follow the "...Cbx" pattern.
            /// </summary>
            public const string UseMPRSettingsForSemiMorResultCBX = @"MInSCrCbx";
            public const string UseMaxForSemiMorResultCBX = @"MaxSCrCbx";
            public const string IssueResidualQuantityOnNextGoodsReceiptCheckBox = @"IsReQtyCbx";
            public const string DontUseCorrectedFixedBackflushCheckBox = @"NoCFxBfCbx";
            public const string AskDuringAllocationCheckBox = @"AskAllCbx";
            public const string NoColoredBatchesOnSelectorCheckBox = @"NoColBtCbx";

            /// <summary>
            /// The two values here ("AccSnapCbx", "HdDimBfCbx") have data sources "AccSnapIso" and
            /// "HdDimBf".
            /// </summary>
            public const string AcceptSnapshotIsolationCheckBox = @"AccSnapCbx";
            public const string UseHeaderDimensionsForBackflushedInventoryItemsCheckBox = @"HdDimBfCbx";
            #endregion

            #region Manufacturing Orders
            /// <summary>
            /// One shared caption label, then a label and edit-text pair for each of the four
            /// formula kinds. The values follow "Dfl" + letter + "Fr" + suffix, for example
            /// "DflIFrLbl" and "DflIFrTbx" for items.
            /// </summary>
            public const string DefaultFormulaStaticText = @"DflFrmLbl";
            public const string DefaultItemsFormulaStaticText = @"DflIFrLbl";
            public const string DefaultItemsFormulaEditText = @"DflIFrTbx";
            public const string DefaultCoproductsFormulaStaticText = @"DflCFrLbl";
            public const string DefaultCoproductsFormulaEditText = @"DflCFrTbx";
            public const string DefaultScrapFormulaStaticText = @"DflSFrLbl";
            public const string DefaultScrapFormulaEditText = @"DflSFrTbx";
            public const string DefaultPhantomsFormulaStaticText = @"DflPFrLbl";
            public const string DefaultPhantomsFormulaEditText = @"DflPFrTbx";

            /// <summary>
            /// Four checkboxes. Each data source swaps the "Cbx" ending for "Uds", for example
            /// "BomSncCbx" to "BomSncUds".
            /// </summary>
            public const string EnableBillOfMaterialsSynchronizationCheckBox = @"BomSncCbx";
            public const string EnableProductionOrderSynchronizationCheckBox = @"POrSncCbx";
            public const string ForbidChangingSalesOrderLineWhileManufacturingOrderIsAlreadyAssignedToCheckBox = @"UCSOLCbx";
            public const string DontUpdateReferencesOnSalesOrderCheckBox = @"DURSOCbx";

            /// <summary>
            /// Four yield rows, each a label and an edit. The data sources are "DflYield",
            /// "DflIYield", "DflCYield" and "DflSYield", without the suffixes used here.
            /// </summary>
            public const string DefaultYieldFormulaLabel = @"DflYiLbl";
            public const string DefaultYieldFormulaEdit = @"DflYiTbx";

            public const string DefaultIYieldFormulaLabel = @"DflIYiLbl";
            public const string DefaultIYieldFormulaEdit = @"DflIYiTbx";

            public const string DefaultCYieldFormulaLabel = @"DflCYiLbl";
            public const string DefaultCYieldFormulaEdit = @"DflCYiTbx";

            public const string DefaultSYieldFormulaLabel = @"DflSYiLbl";
            public const string DefaultSYieldFormulaEdit = @"DflSYiTbx";

            /// <summary>
            /// A priority label and combo, then the same pair for the scheduling method. Their data
            /// sources are "DfltPrty" and "DflSchMtd".
            /// </summary>
            public const string DefaultPriorityForProductionStaticText = @"DfltPrtyT";
            public const string DefaultPriorityForProductionComboBox = @"DfltPrtyC";
            public const string DefaultSchMthdLabel = @"dfSchMLbl";
            public const string DefaultSchMthdCombo = @"dfSchMCbx";
            public const string SrcAndDmnLabel = "srcDmdLbl";
            /// <summary>
            /// These two values do not share a stem with their data sources ("SumSemiFG" and
            /// "UseSchMiSB").
            /// </summary>
            public const string CreateOneSemiFinishedMORWhenPossibleChkBox = @"CrSFGrpCbx";
            public const string UseDefaultSchedulingMethoddInSchedulingBoardChkBox = "UsSMiSBCbx";
            /// <summary>
            /// A Gantt limit label and edit. The data source is "GanttLimit", which is longer than
            /// either control ID.
            /// </summary>
            public const string GanttLimitLabel = "GantLimLb";
            public const string GanttLimitEdit = "GantLimEd";
            /// <summary>
            /// The last four Manufacturing Orders checkboxes. Their data sources are "UseRscBlc",
            /// "RelaGant", "CopyClsfPR" and "AutoRatio".
            /// </summary>
            public const string ResourceBalancing = @"RscBlcCbx";
            public const string ShowMORRelationsAtGantt = @"RelGanCbx";
            public const string CopyClassificationDuringPickReceiptCheckBox = @"CpClPRCbx";
            public const string AutomaticallyCalculateRatioCheckBox = @"AutRtioCbx";
            #endregion

            #region MRP
            /// <summary>
            /// A caption for the co-products group, with no input of its own.
            /// </summary>
            public const string MrpCoproductsStaticText = "MrpCprLbl";

            /// <summary>
            /// Due-date type label and combo. The data source is "SynchDDate".
            /// </summary>
            public const string SynchronizeDueDateTypeStaticText = "SynchDDT";
            public const string SynchronizeDueDateTypeComboBox = "SynchDDC";

            /// <summary>
            /// Each dumb item code has a label, a link button and an edit. The choose-from-lists
            /// are ChooseFromLists.MrpDumbItemCode and ChooseFromLists.MrpHeaderDumbItemCode.
            /// </summary>
            public const string DefaultMrpCoproductsDumbItemCodeStaticText = @"MrpDImLbl";
            public const string DefaultMrpCoproductsDumbItemCodeLinkButton = @"MrpDImLnk";
            public const string DefaultMrpCoproductsDumbItemCodeEditText = @"MrpDImTbx";

            public const string DefaultMrpHeaderDumbItemCodeStaticText = @"MrpHImLbl";
            public const string DefaultMrpHeaderDumbItemCodeLinkButton = @"MrpHImLnk";
            public const string DefaultMrpHeaderDumbItemCodeEditText = @"MrpHImTbx";
            
            /// <summary>
            /// A button. No data source in this file shares its value.
            /// </summary>
            public const string ComponentsConfigurationForBranchesButton = @"CompCnfBtn";

            /// <summary>
            /// A caption, then four checkboxes. The "Mrp" prefix is used on three of them but not
            /// on "UseSPrcCbx".
            /// </summary>
            public const string MrpOtherSettingsStaticText = @"MrpOSLbl";
            public const string DuplicatePurchaseDocumentsForItemVendorsCheckBox = @"MrpDPVCbx";
            public const string UseSapDeterminedPriceForMrpCheckBox = @"UseSPrcCbx";
            public const string IncludeLeadTimeForPurchaseDocumentCheckBox = @"MrpLTPDCbx";
            public const string IncludeLeadTimeForInventoryTransferCheckBox = @"MrpLTITCbx";

            /// <summary>
            /// A label and a button. Like ComponentsConfigurationForBranchesButton, no data source
            /// in this file shares the button's value.
            /// </summary>
            public const string SynchronizationConfigurationStaticText = @"SncPorLbl";
            public const string SynchronizationConfigurationButton = @"SncPorBtn";

            /// <summary>
            /// One caption over three consolidation checkboxes. The data sources drop the "Cbx"
            /// ending: "ConsPur", "ConsInv", "ConsMor".
            /// </summary>
            public const string ConsolidateRecommendationsStaticText = @"ConsRecLbl";
            public const string ConsolidatePurchaseDocumentsCheckBox = @"ConsPurCbx";
            public const string ConsolidateInventoryDocumentsCheckBox = @"ConsInvCbx";
            public const string ConsolidateProductionDocumentsCheckBox = @"ConsMorCbx";
            /// <summary>
            /// Method combo and its label. The data source is "MRPMthd".
            /// </summary>
            public const string MRPMethodCbx = "MRPMtdCbx";
            public const string MrpMtdLbl = "MrpMtdLbl";
            #endregion

            #region QC
            /// <summary>
            /// Resource group and item group each have a label and a combo. The data sources are
            /// "QcRGrUds" and "QcIGrUds".
            /// </summary>
            public const string QcResourceGroupStaticText = @"QcRGrLbl";
            public const string QcResourceGroupComboBox = @"QcRGrCmb";

            public const string QcItemGroupStaticText = @"QcIGrLbl";
            public const string QcItemGroupComboBox = @"QcIGrCmb";

            /// <summary>
            /// Three batch and result checkboxes, plus the auto-create checkbox below. Their data
            /// sources all end in "Uds".
            /// </summary>
            public const string EnableMultipleTestResultsCheckBox = @"EnbMTRCbx";
            public const string ReleaseBatchesOnQCTestPassCheckBox = @"RsBQCPCbx";
            public const string BlockBatchesOnQCTestFailCheckBox = @"BlockBtCbx";

            public const string AutoCreateQCTestDocumentsCheckBox = @"AutoCrCbx";

            /// <summary>
            /// A MOR-state label and combo, then the same pair for operations. The data sources are
            /// "QcMORStUds" and "QcMOROpUds".
            /// </summary>
            public const string MORStateQCTestDocumentStaticText = @"MORStatLbl";
            public const string MORStateQCTestDocumentComboBox = @"MORStatCmb";

            public const string MORStateQCTestDocumentForOperationsStaticText = @"MOROpStLbl";
            public const string MORStateQCTestDocumentForOperationsComboBox = @"MOROpStCmb";

            /// <summary>
            /// The property test status uses a label and combo bound by name to "QcDefStUds".
            /// </summary>
            public const string DefaultPropertyTestStatusStaticText = @"DefStPrLbl";
            public const string DefaultPropertyTestStatusComboBox = @"DefStPrCmb";

            /// <summary>
            /// The remaining QC checkboxes, from this line to the end of the region. Most of their
            /// data sources keep the "Qc" prefix; "CpyTBUds" and "QCForceRsn" do not.
            /// </summary>
            public const string UpdateQCTestProtocolsItemsPropertiesCheckBox = @"UpdTPrtCbx";

            public const string CopyQCTestRsltToBatchCheckBox = @"CpyTBCbx";
            public const string ForceReasonIfPropertyTestFailedCheckBox = @"FrceRsnCbx";
            public const string EnableCreateClosedQCTestsCheckBox = @"QcEnClTCbx";
            public const string CreateOneQCTestWhileStatusChangeCheckBox = @"Qc1TestCbx";
            public const string AskDuringCreationQCTestFromQCPoolProtocolCheckBox = @"AskPoolCbx";
            #endregion

            #region Costing
            /// <summary>
            /// "PstResConf" and "PostWiPVar" are also the values of
            /// UserDataSources.PostResourcesConfirmation and UserDataSources.PostWiPVariance.
            /// </summary>
            public const string PostResourceConfirmationCheckBox = @"PstResConf";
            public const string PostWiPVarianceCheckBox = @"PostWiPVar";
            /// <summary>
            /// The two checkboxes and the rollback checkbox below have data sources "EnbRCTUpd",
            /// "RollFaUds" and "UseMFxVrC".
            /// </summary>
            public const string EnableResourceCostingEditingFor000CostCategoryCheckBox = @"EnbRCTUCbx";
            public const string RollBackIfFailureCbx = @"RollFaCbx";
            public const string UseMultistructureFixedVariableCost = @"UsMFxVrCbx";

            /// <summary>
            /// Three label and combo pairs for receipt, co-product and scrap evaluation. Their data
            /// sources are "EvalType", "CPEType" and "SCEType".
            /// </summary>
            public const string ReceiptEvaluationTypeStaticText = @"EvlTyL";
            public const string ReceiptEvaluationTypeComboBox = @"EvalTC";

            public const string CoproductEvaluationTypeStaticText = @"CPETyL";
            public const string CoproductEvaluationTypeComboBox = @"CPElTC";

            public const string ScrapEvaluationTypeStaticText = @"SCETyL";
            public const string ScrapEvaluationTypeComboBox = @"SCElTC";

            /// <summary>
            /// No @ prefix here. That does not change the text, and the data source is the
            /// three-letter "IIP".
            /// </summary>
            public const string InssueInfoPriceStaticText = "IPRcL";
            public const string InssueInfoPriceComboBox = "IPRcC";

            /// <summary>
            /// Two checkboxes whose data sources are "SaveCstCsv" and "SaveLog".
            /// </summary>
            public const string SaveCostingCalculationResultsInCsvFilesCheckBox = @"SvCsCvCbx";
            public const string SaveLogDataDuringItemCostingRestorationCheckBox = @"SaveLogCbx";

            /// <summary>
            /// The enable checkbox, then a label and combo for the refresh type. Their data sources
            /// are "EnbRfMrPC" and "RefMorPCs".
            /// </summary>
            public const string EnablePlannedCostsRefreshingCheckBox = @"EnMrPCRCbx";
            public const string RefreshPlannedCostsTypeStaticText = @"RefMorLbl";
            public const string RefreshPlannedCostsTypeComboBox = @"RefMorCmb";

            /// <summary>
            /// Two label and combo pairs for the costing-details type and price list. The data
            /// sources are "DCDType" and "DCDPL".
            /// </summary>
            public const string DefaultCostingDetailsTypeStaticText = @"DCDTypeLbl";
            public const string DefaultCostingDetailsTypeComboBox = @"DCDTypeCmb";

            public const string DefaultCostingDetailsPriceListStaticText = @"DCDPLLbl";
            public const string DefaultCostingDetailsPriceListComboBox = @"DCDPLCmb";
            /// <summary>
            /// Two separate item IDs under the price-list setting, one named for cost category and
            /// one for global. UserDataSources.DefaultPriceListMode ("DfltPrMod") is declared under
            /// Manufacturing Orders, not Costing.
            /// </summary>
            public const string DefaultPriceListOptionByCostCategory = @"PrLstCT";
            public const string DefaultPriceListOptionGlobal = @"PrLstGL";

            /// <summary>
            /// A dimension label and combo. The data source is "CADimIdUds".
            /// </summary>
            public const string CostAccountingDimensionIdStaticText = @"CADimIdLbl";
            public const string CostAccountingDimensionIdComboBox = @"CADimIdCmb";
            #endregion

            #region Subcontracting
            /// <summary>
            /// The tab's own ID is declared inside this region rather than with the other tab IDs
            /// at the top of the class.
            /// </summary>
            public const string SubcontractingTab = @"SubTab";
            public const string ProcurementDocumentTypeStaticText = @"PrDcTpLbl";
            /// <summary>
            /// Two item IDs for the procurement document choice. The only data source in this area
            /// named for that choice is UserDataSources.ProcurementDocumentType.
            /// </summary>
            public const string PurchaseRequestOptionButton = @"PrOpt";
            public const string PurchaseOrderOptionButton = @"PoOpt";
            /// <summary>
            /// Its data source is "PDC_Qty", which carries an underscore that the control value
            /// does not.
            /// </summary>
            public const string PDC_QTY_CBX = @"PdcQyu";
            public const string PDC_QTY_LBL = @"PdcQyuL";
            /// <summary>
            /// Caption for the procurement series, then a label and combo for each of the two
            /// series. The data sources are "SrsPrRq" and "SrsPrOr".
            /// </summary>
            public const string DefaultSeriesForProcurementDocumentsStaticText = @"DfSPDLbl";
            public const string PurchaseRequestSeriesStaticText = @"SPRLbl";
            public const string PurchaseRequestSeriesComboBox = @"SPRCmb";
            public const string PurchaseOrderSeriesStaticText = @"SPOLbl";
            public const string PurchaseOrderSeriesComboBox = @"SPOCmb";


            /// <summary>
            /// Same caption-plus-pairs layout for the two inventory document series, bound by name
            /// to "SrsGRPo" and "SrsGdRt".
            /// </summary>
            public const string DefaultSeriesForInventoryDocumentsStaticText = @"DfSIDLbl";
            public const string GoodsReceiptPoSeriesStaticText = @"SGRPoLbl";
            public const string GoodsReceiptPoSeriesComboBox = @"SGRPoCmb";
            public const string GoodsReturnSeriesStaticText = @"SGRLbl";
            public const string GoodsReturnSeriesComboBox = @"SGRCmb";
            /// <summary>
            /// Checkboxes whose data sources are "ProCrtMor", "CrtGRPO", "CnlGRPO", "oprQtyDS" and
            /// "DrShpDS".
            /// </summary>
            public const string CreateProcurementDocumentAfterSchedulingManufacturingOrderCheckBox = @"ProCrtCbx";
            public const string CreateGoodsReceiptPO = @"GRPOCbx";
            public const string CancelGoodsReceiptPOInRolback = @"CnlGRPOCbx";
            public const string OperationQuantity = @"OpQtyCbx";
            public const string DropShipEnabled = @"DrShpCbx";
            /// <summary>
            /// "DflDSp" is also the value of UserDataSources.DefaultDropShip. The link and label
            /// have their own IDs, and the choose-from-list is ChooseFromLists.DefaultDropShipCFL.
            /// </summary>
            public const string DefaultDropShip = @"DflDSp";
            public const string DefaultDropShipLabel = @"DflDSpL";
            public const string DefaultDropShipLink = @"DflDSLnk";

            /// <summary>
            /// The value "PDC" is the bare region name, shorter than any other control ID here.
            /// </summary>
            public const string PDC =@"PDC";
            /// <summary>
            /// A label and combo for the delivery-date source. The data source is "PoExMoDlDt".
            /// </summary>
            public const string PurchaseOrderFromExternalMO_CopyDeliveryDateFromStaticText = @"EMoDlDtLbl";
            public const string PurchaseOrderFromExternalMO_CopyDeliveryDateFromComboBox = @"EMoDlDtCmb";
            #endregion

            #region SupplierScoreCard
            /// <summary>
            /// Ten label and edit pairs follow, each value built from "SSC" plus a short code and
            /// "Lbl" or "Edt". UserDataSources has ten matching constants, but their codes differ,
            /// for example "SSCCoEdt" here and "SSCCmpl" there.
            /// </summary>
            public const string SupplierScoreCardTab =@"SupScTab";
            public const string SSCNoOfComplainsLabel = @"SSCCoLbl";
            public const string SSCNoOfComplainsEdit = @"SSCCoEdt";
            public const string SSCNoOfFailedQCTestsLabel = @"SSCFQCLbl";
            public const string SSCNoOfFailedQCTestsEdit = @"SSCFQCEdt";
            public const string SSCNoOfReturnsLabel = @"SSCRetLbl";
            public const string SSCNoOfReturnsEdit = @"SSCRetEdt";
            public const string SSCNoOnTimeLabel = @"SSCOTLbl";
            public const string SSCNoOnTimeEdit = @"SSCOTEdt";
            public const string SSCNoEarlyLabel = @"SSCELbl";
            public const string SSCNoEarlyEdit = @"SSCEEdt";
            public const string SSCNoLateLabel = @"SSCLLbl";
            public const string SSCNoLateEdit = @"SSCLEdt";
            public const string SSCNoEqualQuantityLabel = @"SSCEQLbl";
            public const string SSCNoEqualQuantityEdit = @"SSCEQEdt";
            public const string SSCNoUnderQuantityLabel = @"SSCUQLbl";
            public const string SSCNoUnderQuantityEdit = @"SSCUQEdt";
            public const string SSCNoOverQuantityLabel = @"SSCOQLbl";
            public const string SSCNoOverQuantityEdit = @"SSCOQEdt";
            public const string SSCTotalPercentageLabel = @"SSCTPLbl";
            public const string SSCTotalPercentageEdit = @"SSCTPEdt";
            #endregion

            #region PDC
            /// <summary>
            /// Activity and activity type do not share text with their data sources ("PDCAct",
            /// "PDCActTyp"). Most other PDC controls below do.
            /// </summary>
            public const string PDCActivityCombo = "PDCac";
            public const string PDCActivityTypeCombo = "PDCacT";
            public const string PDCActivityLabel = "PDCacL";
            public const string PDCActivityTypeLabel = "PDCacTL";
            /// <summary>
            /// Show-closed and release-down combos with their labels. Their data sources are
            /// "PDCCTask" and "PDCRD".
            /// </summary>
            public const string PDCShowClosedCombo = "Pdcclta";
            public const string PDCShowClosedLabel = "PdccltaL";
            public const string PDCReleaseDownCombo = "Pdcrd";
            public const string PDCReleaseDownLabel = "PdrdL";
            /// <summary>
            /// "PDPaAfD" is also the value of UserDataSources.PDCPauseAfDown.
            /// </summary>
            public const string PDCPauseDownLabel = "PDPaAfDL";
            public const string PDCPauseDownCombo = "PDPaAfD";
            /// <summary>
            /// From here through PDCAllowMultipleWarehouses, most values are the same text as the
            /// matching UserDataSources constant, for example "PDCClChi", "GetDaTfDb", "PDCMemo"
            /// and "PDCAL". The task-list and way-of-settings items are the exceptions.
            /// </summary>
            public const string PDCCloseChildLabourTasks = @"PDCClChi";
            public const string PDCStepByStepIssueFromProduction = @"SbSIssFP";
            public const string GetDateAndTimeForOperationsFromDatabaseServer = @"GetDaTfDb";
            public const string PDCAttachmentFromMOR = "PDCAtMOR";
            public const string PDCAttachmentFromBOM = "PDCAtBOM";
            public const string PDCAttachmentFromItemDetails = "PDCAtIDT";
            public const string PDCMemo = "PDCMemo";
            public const string PDCDefaultCustomViewEdit = "PDPDVL";
            public const string PDCDefaultCustomViewLabel = "PDPDVE";
            /// <summary>
            /// The edit value "PDWySetE" differs from its data source "PDWaySet".
            /// </summary>
            public const string PDCWayOfSettingsLabel = "PDWySetL";
            public const string PDCWayOfSettingsEditText = "PDWySetE";
            /// <summary>
            /// The task-list edit value "PdcTLS" differs from both task-list data source values,
            /// "TlstId" and "U_TlstId".
            /// </summary>
            public const string PDCTaskListLabel = "PdcTLSL";
            public const string PDCTaskListEdit = "PdcTLS";
            /// <summary>
            /// Captions with no data source of their own.
            /// </summary>
            public const string AttachmentFromStaticText = "PdcAttLbl";
            public const string NotificationAfterLoginStaticText = "NotLogLbl";
            public const string PDCShowNotFinishedWeightDocument = "PDCSNFWG";
            public const string PDCIsForceOrderEnabled = "PDCIsFoe";
            public const string PDCIsPrecissionWeightForIndex = "PDCIsPWfI";
            public const string PDCAutoLogOutDelay = "PDCAL";
            public const string PDCAutoLogOutDelayLabel = "PDCALL";
            public const string PDCSynchLines = "PDCSynLin";
            public const string PDCForceTare = "PDCFrTr";
            public const string PDCShowAllTasks = "PDCShAT";
            public const string PDCDisableShowWarningOccupied = "PDCDrOW";
            public const string PDCAllowMultipleWarehouses = "PDCAirM";

            /// <summary>
            /// Also the value of UserDataSources.PDCDisOperationBinding.
            /// </summary>
            public const string PDCDisOperationBinding = "PDCDOb";
            
            /// <summary>
            /// "PDCBT" is shared with UserDataSources.PDCBlockTimeType. The label has its own ID.
            /// </summary>
            public const string PDCBlockTimeType = "PDCBT";
            public const string PDCBlockTimeTypeLabel = "PDCBTL";

            /// <summary>
            /// The combo value "PDCadtD" is shared with UserDataSources.PDCAskActionDownTimeCombo.
            /// The label is not.
            /// </summary>
            public const string PDCAskActionDownTimeCombo = @"PDCadtD";
            public const string PDCAskActionDownTimeLabel = @"PDCadtL";

            /// <summary>
            /// Receipt and issue modes each have a label and a checkbox-style value. Their data
            /// sources are "PDC_RcpM" and "PDC_IssM", not these values.
            /// </summary>
            public const string PDCReceiptModeLabel = @"rcpModeL";
            public const string PDCReceiptModeCbx = @"rcpMode";
            public const string PDCIssueModeLabel = @"issModeL";
            public const string PDCIssueModeCbx = @"issMode";

            /// <summary>
            /// Shared with UserDataSources.PDCConfirmEachWeight.
            /// </summary>
            public const string PDCConEvWCBX = @"PDCConEvW";

            /// <summary>
            /// Both values, including the label's, also appear in UserDataSources under the same
            /// names.
            /// </summary>
            public const string PDCWeightRangeMode = @"PDCWRM";
            public const string PDCWeightRangeModeLbl = @"PDCWRMLbl";
            #endregion

            /// <summary>
            /// These two sit outside any region. The data source for the due time is "SapMRPDue",
            /// declared in the MRP region there.
            /// </summary>
            public const string MRPDueTimeEdit = @"sapMrpEd";
            public const string MRPDueTimeLabel = @"dfspMrp";
            #region ActiveEntity
            /// <summary>
            /// A tab, a checkbox, and a label with an input for each of the address and the opening
            /// mode. The data sources are "EnbAEUds", "AEUrlUds" and "AEOpnMdUds".
            /// </summary>
            public const string AETab = "AE";
            public const string EnableAECheckBox = "EnbAECbx";
            public const string AEAddressLbl = "AEUrlLbl";
            public const string AEAddressText = "AEUrlEt";
            public const string AEOpeningModeLbl = "AEOPMlbl";
            public const string AEOpeningModeComboBox = "AEOPMdx";
            #endregion
            /// <summary>
            /// The tab and its checkbox sit outside any region. The data source is
            /// UserDataSources.ForceClassIfCategoryIsSelected ("PMForceCls").
            /// </summary>
            public const string PmTab = "PFrPmTab";
            public const string ForceClassIfCategoryIsSelectedCheckBox = "FrceClsCbx";
            public const string ShortageReportTab = "ShRepTab";
            /// <summary>
            /// Fourteen checkboxes from here through ReserveInvoicesCbx, matching fourteen "SH..."
            /// data sources. For the eleven document-type boxes the data source is "SH" plus the
            /// value minus "Cbx": "PurReqCbx" becomes "SHPurReq". The first three do not follow
            /// that rule.
            /// </summary>
            public const string OnlyItemsWithShortageTrackingCbx = "OiWstCbx";
            public const string IncludeObsoleteDocCbx = "InObsCbx";
            public const string OnlyForShortageSourceWhsCbx = "OnfsWCbx";
            public const string PurchaseRequestsCbx = "PurReqCbx";
            public const string PurchaseQuotationsCbx = "PurQutCbx";
            public const string PurchaseOrdersCbx = "PurOrdCbx";
            public const string BlanketPurchaseAgreementsCbx = "BlPurACbx";
            public const string SalesQuotationsCbx = "SalQutCbx";
            public const string SalesOrdersCbx = "SalOrdCbx";
            public const string BlanketSalesAgreementsCbx = "BlSaAgCbx";
            public const string ManufacturingORdersCbx = "ManOrdCbx";
            public const string StockTransferRequestsCbx = "StTrRqCbx";
            public const string RecurringOrderTransactionsCbx = "RecOrTCbx";
            public const string ReserveInvoicesCbx = "ResInvCbx";
            /// <summary>
            /// Placed after the shortage report boxes, but shares "ReFMor" with
            /// UserDataSources.RefreshMorFormAfterTransaction in the General block.
            /// </summary>
            public const string RefreshMorAfterTransaction = "ReFMor";
        }

        /// <summary>
        /// Only user data sources are declared here.
        /// </summary>
        internal class DataSources
        {
            /// <summary>
            /// Names of user data sources, grouped like Controls. They are matched by exact text.
            /// Some are the same as a control value and many are not, so the pairing is by constant
            /// name, not by value.
            /// </summary>
            internal class UserDataSources
            {
                #region General
                /// <summary>
                /// Not tied by value to any tab ID in Controls.
                /// </summary>
                public const string Folder = @"FolderUds";
                /// <summary>
                /// These two license plate sources share the "Lcp" stem with
                /// Controls.LicensePlatesTab ("PFrLcpTab").
                /// </summary>
                public const string LicensePlatePrefix = @"LcpPrxUds";
                public const string LicensePlateDefaultMaterialGroup = @"LcpMGrUds";
                public const string EnableStandardProductionFunctionality = @"DflPMnUds";
                public const string EnableStandardResourcesMenu = @"EnbRscMenu";
                public const string DisplayOnTheGanttChart = @"GResUds";
                public const string DefaultGanttPeriod = @"GPerUds";
                /// <summary>
                /// No @ prefix here. The text is the same either way.
                /// </summary>
                public const string RevCode = "RevCode";
                public const string RevName = "RevName";
                public const string UpdateRecomDates = @"UpRecDat";
                public const string OptimizeFreezeScheduling = @"OpSchFr";
                public const string AutoReceipt = @"AutoRec";
                public const string AutoIssue = @"AutoIss";
                public const string ReschedulingSetup = @"SetReSch";
                public const string ShowPlBoardOnStart = "RPLGL";
                public const string DefaultValueForCheckBoxMor = "DflCbMor";
                public const string AutoSelectLinkedChildsMor = "LnkChMor";
                public const string DisableCopyRevisionItem = "DsbCpRv";
                /// <summary>
                /// These differ in text from Controls.HideControlsOnSalesOrderFormCheckBox and
                /// Controls.HideResourceInformationOnPlanningBoardCheckBox.
                /// </summary>
                public const string HideControlsOnSalesOrderForm = @"HideSlsOrd";
                public const string HideResourceInformationOnPB = @"HdRioRPB";

                public const string HANAReportsLimitDateFrom = @"RepLimitFr";
                public const string HANAReportsLimitDateTo = @"RepLimitTo";

                public const string SQLConnectionTimeout = @"ConnTmOut";
                public const string SQLCommandTimeout = @"CommTmOut";
                /// <summary>
                /// "ReFMor" is the same text as Controls.RefreshMorAfterTransaction.
                /// </summary>
                public const string RefreshMorFormAfterTransaction = "ReFMor";
                public const string BatchNoCreatedAtProductionStart = @"BCreate";
                public const string BatchCreatedStatus = @"BCStat";
                public const string DefaultBatchTemplate =  @"DflBTmUds";
                public const string DefaultSerialNoTemplate =@"DflSTmUds";
                /// <summary>
                /// These six, and others further down, begin with "U_". The prefix is part of the
                /// value, so a lookup must include it.
                /// </summary>
                public const string ExpiryDate =@"U_Expiry";
                public const string ExpiryWarning = @"U_ExpWarn";
                public const string ConsumeDate = @"U_Consume";
                public const string ConsumeWarning = @"U_ConsWarn";
                public const string ShelfTime = @"U_ShelfT";
                public const string InspectionDays = @"U_InspDays";
                /// <summary>
                /// The issue type, visibility and status sources do not share text with the combo
                /// IDs in Controls.
                /// </summary>
                public const string ManualIssueType = @"ManIssType";
                public const string ManualIssueVisibility = @"ManIssVis";
                public const string BackflushIssueType = @"BackIssTyp";
                public const string BackflushIssueVisibility = @"BackIssVis";
                public const string SapReceiptDocumentsDefaultStatus = @"GIBtchStat";
                public const string ProcessForceReceiptDocumentsDefaultStatus = @"PFBtchStat";
                public const string SapReceiptDocumentsDefaultQualityControlStatus = @"GIQCStat";
                public const string ProcessForceReceiptDocumentsDefaultQualityControlStatus = @"PFQCStat";
                /// <summary>
                /// "BatchQueue" is ten characters, the full word rather than a short code like most
                /// values here.
                /// </summary>
                public const string BatchQueue = @"BatchQueue";
                public const string AutoAllocationBatchPickOrderMethod = @"AABPOMth";

                public const string OnMaterialSelectionOverwriteAction = @"OMSOAMth";
                /// <summary>
                /// "U_"-prefixed like the expiry and consume sources above. Controls uses "ExpETmp"
                /// and "ExpEval" for the matching items.
                /// </summary>
                public const string ExpiryTemplate = "U_ExpTmpl";

                public const string ExpiryEvalType = "U_ExpTyp";
                /// <summary>
                /// Controls uses "Revman" and "Revback" for these.
                /// </summary>
                public const string RevisionBasedPickingManual = "U_RevMan";

                public const string RevisionBasedPickingBackflush = "U_RevBac";

                /// <summary>
                /// The only value in this block with an underscore not used as a "U_" prefix.
                /// </summary>
                public const string PDC_QtySetting = @"PDC_Qty";
                public const string UseMPRSettingsForSemiMorResult = @"MInSCr";
                public const string UseMaxForSemiMorResult = @"MaxSCr";
                /// <summary>
                /// "U_"-prefixed, unlike its neighbours in this group.
                /// </summary>
                public const string IssueResidualQuantityOnNextGoodsReceipt = @"U_IsReQty";
                public const string DontUseCorrectedFixedBackflush = @"NoCFxBf";
                public const string AskDuringAllocation = @"AskInAlloc";
                public const string NoColoredBatchesOnSelector = @"NoColBtchs";

                /// <summary>
                /// Neither value shares text with its checkbox in Controls.
                /// </summary>
                public const string AcceptSnapshotIsolation = @"AccSnapIso";
                public const string UseHeaderDimensionsForBackflushedInventoryItems = @"HdDimBf";
                #endregion

                #region Manufacturing Orders
                /// <summary>
                /// Each value swaps the control's "Tbx" ending for "Uds", for example "DflIFrTbx"
                /// becomes "DflIFrUds".
                /// </summary>
                public const string DefaultItemsFormula = @"DflIFrUds";
                public const string DefaultCoproductsFormula = @"DflCFrUds";
                public const string DefaultScrapFormula = @"DflSFrUds";
                public const string DefaultPhantomsFormula = @"DflPFrUds";             
                /// <summary>
                /// Same "Cbx" to "Uds" pattern as the four checkboxes in Controls.
                /// </summary>
                public const string EnableBillOfMaterialsSynchronization = @"BomSncUds";
                public const string EnableProductionOrderSynchronization = @"POrSncUds";
                public const string ForbidChangingSalesOrderLineWhileManufacturingOrderIsAlreadyAssignedTo = @"UCSOLUds";
                public const string DontUpdateReferencesOnSalesOrder = @"DURSOUds";

                /// <summary>
                /// The names are kept as they stand. The values lack the "Lbl"/"Tbx" suffixes the
                /// yield controls carry.
                /// </summary>
                public const string YielDFormula = "DflYield";
                public const string IYielDFormula = "DflIYield";
                public const string SYielDFormula = "DflSYield";
                public const string CYielDFormula = "DflCYield";

                /// <summary>
                /// Pairs by name with Controls.DefaultSchMthdCombo ("dfSchMCbx").
                /// </summary>
                public const string DefaultSchMthd = @"DflSchMtd";
                public const string UseDefaultSchedulingMethoddInSchedulingBoard = "UseSchMiSB";
                public const string GanttLimit = "GanttLimit";
                public const string CreateOneSemiFinishedMORWhenPossible = @"SumSemiFG";
                public const string UseResourceBalancing = @"UseRscBlc";
                public const string ShowMorRelationsAtGantt = @"RelaGant";
                /// <summary>
                /// Declared here under Manufacturing Orders, while the two price list option IDs it
                /// relates to by name are in the Costing region of Controls.
                /// </summary>
                public const string DefaultPriceListMode = @"DfltPrMod";
                public const string CopyClassificationDuringPickReceipt = @"CopyClsfPR";
                public const string AutomaticallyCalculateRatio = @"AutoRatio";
                #endregion

                #region MRP
                /// <summary>
                /// Two series sources with no same-named control constant in this file.
                /// </summary>
                public const string DefaultMrpManufacturingOrderSeries = @"MrpMSrUds";
                public const string DefaultMrpProductionOrderSeries = @"MrpPSrUds";
                public const string DefaultMrpCoproductsDumbItemCode = @"MrpDImUds";
                public const string DefaultMrpHeaderDumbItemCode = @"MrpHImUds";
                
                /// <summary>
                /// The data source for Controls.SynchronizeDueDateTypeComboBox ("SynchDDC").
                /// </summary>
                public const string SynchronizeDueDateType = @"SynchDDate";

                /// <summary>
                /// Placed under MRP, although Controls declares its combo under Manufacturing
                /// Orders.
                /// </summary>
                public const string DefaultPriorityForProduction = @"DfltPrty";

                public const string DuplicatePurchaseDocumentsForItemVendors = @"MrpDpPrVn";
                public const string IncludeLeadTimeForPurchaseDocument =  @"MrpLTPuDo";
                public const string IncludeLeadTimeForInventoryTransfer = @"MrpLTInTr";

                /// <summary>
                /// The consolidation checkbox values with "Cbx" removed.
                /// </summary>
                public const string ConsolidatePurchaseDocuments = @"ConsPur";
                public const string ConsolidateInventoryDocuments = @"ConsInv";
                public const string ConsolidateProductionDocuments = @"ConsMor";
                public const string MRPMethod = @"MRPMthd";
                /// <summary>
                /// Pairs by name with Controls.MRPDueTimeEdit ("sapMrpEd"), which sits outside any
                /// region.
                /// </summary>
                public const string MRPDueTime = @"SapMRPDue";

                public const string UseSapDeterminedPriceForMrp = @"UseSPrice";
                #endregion

                #region QC
                /// <summary>
                /// Most QC values end in "Uds". "CpyTBUds" keeps that ending but lacks the "Qc"
                /// prefix, and "QCForceRsn" has neither.
                /// </summary>
                public const string QualityControlResourceGroup = @"QcRGrUds";
                public const string QualityControlItemGroup = @"QcIGrUds";
                public const string EnableMultipleTestResults = @"QcEnMTRUds";
                public const string ReleaseBatchesOnQCTestPass = @"QcRelBaUds";
                public const string BlockBatchesOnQCTestFail = @"QcBlkBtUds";
                public const string AutoCreateQCTestDocuments = @"QcAutoUds";
                public const string DefaultPropertyTestStatus = @"QcDefStUds";
                public const string CreateQCTestDocumentOnMORStatus = @"QcMORStUds";
                public const string CreateQCTestDocumentForOperationsOnMORStatus = @"QcMOROpUds";
                public const string UpdateQCTestProtocolsItemsProperties = @"QcUpdTPUds";
                public const string CopyQCTestRsltToBatch = @"CpyTBUds";
                public const string ForceReasonIfPropertyTestFailed = @"QCForceRsn";
                public const string EnableCreateClosedQCTests = @"QcEnClTUds";
                public const string CreateOneQCTestWhileStatusChange = @"Qc1TestUds";
                public const string AskDuringCreationQCTestFromQCPoolProtocol = @"QcAskPlUds";
                #endregion

                #region Costing
                /// <summary>
                /// The shortest data source value here, three letters, for the "IPRcC" combo.
                /// </summary>
                public const string InssueInfoPrice = "IIP";
                /// <summary>
                /// These two share their exact text with the matching checkboxes in Controls.
                /// </summary>
                public const string PostResourcesConfirmation = @"PstResConf";
                public const string PostWiPVariance = @"PostWiPVar";
                public const string EnableResourceCostingEditingFor000CostCategory = @"EnbRCTUpd";
                public const string RollbackIfFailuerUDS =@"RollFaUds";
                public const string UseMultistructureFixedVariableCost = @"UseMFxVrC";
                /// <summary>
                /// The three evaluation types pair with the "EvalTC", "CPElTC" and "SCElTC" combos.
                /// </summary>
                public const string ReceiptEvaluationType = @"EvalType";
                public const string CoproductEvaluationType = @"CPEType";
                public const string ScrapEvaluationType = @"SCEType";
                public const string EnableNewCostingCalculationEngine = @"EnbNewCst";
                public const string SaveCostingCalculationResultsInCsvFiles = @"SaveCstCsv";
                public const string SaveLogDataDuringItemCostingRestoration = @"SaveLog";
                public const string EnablePlannedCostsRefreshing = @"EnbRfMrPC";
                public const string RefreshPlannedCostsType = @"RefMorPCs";
                public const string DefaultCostingDetailsType = @"DCDType";
                public const string DefaultCostingDetailsPriceList = @"DCDPL";
                public const string CostAccountingDimensionId = @"CADimIdUds";
                #endregion

                #region Subcontracting
                /// <summary>
                /// One source for the procurement document choice, while Controls declares two
                /// items for it, "PrOpt" and "PoOpt".
                /// </summary>
                public const string ProcurementDocumentType = @"ProDocType";
                /// <summary>
                /// The four series sources follow the "Srs" + code pattern.
                /// </summary>
                public const string PurchaseRequestSeries = @"SrsPrRq";
                public const string PurchaseOrderSeries = @"SrsPrOr";
                public const string GoodsReceiptPoSeries = @"SrsGRPo";
                public const string GoodsReturnSeries = @"SrsGdRt";
                public const string CreateDocumentAfterMorScheduling = @"ProCrtMor";
                public const string CreateGoodsReceiptPO = @"CrtGRPO";
                public const string CancelGoodsReceiptPOInRollback = @"CnlGRPO";
                public const string OperationQuantity = @"oprQtyDS";
                public const string DropShipEnabled = @"DrShpDS";
                /// <summary>
                /// The same text as Controls.DefaultDropShip.
                /// </summary>
                public const string DefaultDropShip = @"DflDSp";
                public const string PurchaseOrderFromExternalMO_CopyDeliveryDateFromDataSource = @"PoExMoDlDt";
                #endregion
                #region PDC
                /// <summary>
                /// Controls uses "PDCac" and "PDCacT" for the matching combos.
                /// </summary>
                public const string Activity = "PDCAct";
                public const string ActivityType = "PDCActTyp";
                public const string PDCShowClosed = "PDCCTask";
                public const string PDCRaiseDown = "PDCRD";
                /// <summary>
                /// The same text as Controls.PDCPauseDownCombo.
                /// </summary>
                public const string PDCPauseAfDown = "PDPaAfD";

                /// <summary>
                /// Declared inside the PDC region here, but its control, Controls.LockGantMORS, is
                /// in General. Both use "GLockRT".
                /// </summary>
                public const string GantLockRegisteredMors = "GLockRT";
                public const string PDCCloseChildLabourTasks = @"PDCClChi";
                public const string PDCStepByStepIssueFromProduction = @"SbSIssFP";

                public const string GetDateAndTimeForOperationsFromDatabaseServer= @"GetDaTfDb";
                public const string PDCAttachmentFromMOR = "PDCAtMOR";
                public const string PDCAttachmentFromBOM = "PDCAtBOM";
                public const string PDCAttachmentFromItemDetails = "PDCAtIDT";
                public const string PDCMemo = "PDCMemo";
                /// <summary>
                /// Holds "PDPDVE", the same text as Controls.PDCDefaultCustomViewLabel.
                /// </summary>
                public const string PDCDefaultCustomView = "PDPDVE";
                public const string PDCWayOfSettings = "PDWaySet";
                /// <summary>
                /// Two separate sources whose values differ only by the "U_" prefix, so a lookup
                /// with or without the prefix reaches a different one.
                /// </summary>
                public const string PDCTaskListName = "TlstId";
                public const string PDCTaskListID = "U_TlstId";
                public const string PDCShowNotFinishedWeightDocument = "PDCSNFWG";
                public const string PDCIsForceOrderEnabled = "PDCIsFoe";
                public const string PDCIsPrecissionWeightForIndex = "PDCIsPWfI";
                public const string PDCAutoLogOutDelay = "PDCAL";
                public const string PDCSynchLines = "PDCSynLin";
                public const string PDCBlockTimeType = "PDCBT";
                public const string PDCForceTare = "PDCFrTr";
                public const string PDCShowAllTasks = "PDCShAT";
                public const string PDCDisableShowWarningOccupied = "PDCDrOW";
                public const string PDCAllowMultipleWarehouses = "PDCAirM";
                public const string PDCDisOperationBinding = "PDCDOb";
                public const string PDCAskActionDownTimeCombo = @"PDCadtD";

                /// <summary>
                /// The mode sources carry an underscore that their controls ("rcpMode", "issMode")
                /// do not.
                /// </summary>
                public const string PDCReceiptMode = @"PDC_RcpM";
                public const string PDCIssueMode = @"PDC_IssM";

                public const string PDCConfirmEachWeight = @"PDCConEvW";

                /// <summary>
                /// Both this and the label value below are the same text as their Controls
                /// counterparts.
                /// </summary>
                public const string PDCWeightRangeMode = @"PDCWRM";
                public const string PDCWeightRangeModeLbl = @"PDCWRMLbl";
                #endregion

                #region SupplierScoreCard
                /// <summary>
                /// Ten sources, one for each label and edit pair on the supplier score card tab.
                /// Their codes do not match the control codes, for example "SSCCmpl" here and
                /// "SSCCoEdt" there.
                /// </summary>
                public const string NoOfComplains =@"SSCCmpl";
                public const string NoOfFailedQCTests = @"SSCFQCT";
                public const string NoOfReturns = @"SSCRet";
                public const string NoOnTime = @"SSCOnTime";
                public const string NoEarly = @"SSCEarly";
                public const string NoLate = @"SSCLate";
                public const string NoEqualQuantity = @"SSCEqQt";
                public const string NoUnderQuantity = @"SSCUdQt";
                public const string NoOverQuantity = @"SSCOvQt";
                public const string TotalPercentage = @"SSCTotal";
                #endregion
                #region Active Entity
                /// <summary>
                /// The three values end in "Uds" and pair by name with the AE checkbox, address
                /// edit and opening-mode combo.
                /// </summary>
                public const string EnableAE = @"EnbAEUds";
                public const string AEAddress = @"AEUrlUds";
                public const string AEOpeningMode = @"AEOpnMdUds";
                #endregion
                /// <summary>
                /// Declared outside any region. It goes with the checkbox on the PmTab tab.
                /// </summary>
                public const string ForceClassIfCategoryIsSelected = @"PMForceCls";
                #region ShortageReport
                /// <summary>
                /// Fourteen sources, each "SH" plus a code. For the eleven document types the code
                /// is the checkbox ID without "Cbx": "SalOrdCbx" becomes "SHSalOrd".
                /// </summary>
                public const string OnlyItemsWithShortageTracking = @"SHrepOiw";
                public const string IncludeObsoleteDoc = @"SHinObs";
                public const string OnlyForShortageSourceWhs = @"SHOnfsW";
                public const string PurchaseRequests = @"SHPurReq";
                public const string PurchaseQuotations = @"SHPurQut";
                public const string PurchaseOrders = @"SHPurOrd";
                public const string BlanketPurchaseAgreements = @"SHBlPurA";
                public const string SalesQuotations = @"SHSalQut";
                public const string SalesOrders = @"SHSalOrd";
                public const string BlanketSalesAgreements = @"SHBlSaAg";
                public const string ManufacturingORders = @"SHManOrd";
                public const string StockTransferRequests = @"SHStTrRq";
                public const string RecurringOrderTransactions = @"SHRecOrT";
                public const string ReserveInvoices = @"SHResInv";
                #endregion
            }
        }

        /// <summary>
        /// IDs of choose-from-lists. Each begins with "CFL_", and at up to twenty characters they
        /// are longer than any control or data source value in this file.
        /// </summary>
        internal class ChooseFromLists
        {
            /// <summary>
            /// Pairs by name with the expiry template edit and link in Controls ("ExpETmp" and
            /// "ExETnk").
            /// </summary>
            public const string ExpiryTemplate = "CFL_EvalTemplate";
            public const string BatchTemplate = @"CFL_BatchTemplate";
            public const string SerialNoTemplate = @"CFL_SerialNoTemplate";
            /// <summary>
            /// Two separate lists, one for the co-products dumb item code and one for the header
            /// dumb item code. The only difference in text is the "H" before "ItemCode".
            /// </summary>
            public const string MrpDumbItemCode = @"CFL_MrpDumbItemCode";
            public const string MrpHeaderDumbItemCode = @"CFL_MrpDumbHItemCode";
            /// <summary>
            /// The only list here whose constant name ends in "CFL". It pairs by name with
            /// Controls.DefaultDropShip and Controls.DefaultDropShipLink.
            /// </summary>
            public const string DefaultDropShipCFL = @"CFL_DropShipWhs";
        }
    }
}
