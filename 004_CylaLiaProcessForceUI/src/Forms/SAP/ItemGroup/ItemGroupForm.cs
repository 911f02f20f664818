/*
 * Collects the string UIDs for the item group form (type "63"). These are three choose-from-list
 * ids for batch, serial and expiry-date templates, plus a long flat list of control UIDs grouped
 * by topic: template inheritance, expiry and consume dates, shelf-life and inspection intervals,
 * overhead, batch queue, batch and QC statuses for receipt documents, formulas, batch creation and
 * default costing. Most topics pair a static text label with its edit, combo or check box, and
 * many start with their own inherit check box. A nested BatchTreacebility class repeats several of
 * the same UIDs for the batch details tab.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.ItemGroup
{
    class ItemGroupForm
    {
        public const string FormTypeEx = "63";

        /// <summary>
        /// These CFL ids are separate strings from the control UIDs in Controls, so a template edit
        /// box and the list with the matching name are looked up separately.
        /// </summary>
        public class ChooseFromList
        {
            public const string BatchTemplate_CFL = "CFL_BTM";
            public const string SerialTemplate_CFL = "CFL_STM";
            public const string ExpiryDateTemplate_CFL = "CFL_EvalTemplate";
        }

        public class Controls
        {
            /// <summary>
            /// Each template block follows the same four-part pattern: inherit check box, label,
            /// link button and edit box.
            /// </summary>
            public const string InheritBatchTemplateCBX = "HBatCbx";

            public const string BatchTemplateStatic = "btmTmpSt";
            public const string BatchtemplateLinkButton = "btmTmpLnk";
            public const string BatchTemplateEdt = "btmTmpEt";

            public const string InheritSerialTemplateCBX = "HSerCbx";
            public const string SerialTemplateStatic = "serTmpSt";
            public const string SerialTemplateLinkButton = "serTmpLnk";
            public const string SerialTemplateEdt = "serTmpEt";

            /// <summary>
            /// inheitCBX ("HierCbx") and several expiry and consume UIDs below reappear with the
            /// same values in BatchTreacebility. If one copy changes and the other does not, the
            /// two names will address different controls.
            /// </summary>
            public const string inheitCBX = "HierCbx";
            public const string EspiryDateCheckBox = "ExpDateCbx";
            public const string WarningPriorExpiryStaticText = "wpexLbl";
            public const string ExpiryDateTemplateLink = "ExELnk";
            public const string ConsumeDateCheckBox = "ConDateCbx";

            /// <summary>
            /// WConsumeDateEdit is the edit paired with the consume-date warning label. Its expiry
            /// counterpart, WEspiryDateEdit, is declared only in BatchTreacebility.
            /// </summary>
            public const string WarningPriorConsumeStaticText = "wpcoLbl";
            public const string WConsumeDateEdit = "wpcoEdt";
            public const string ShelfLifeIntervalStaticText = "ShelfLbl";
            public const string ShelfLifeIntervalEditText = "ShelfEdt";
            public const string InspectionIntervalStaticText = "InsLbl";
            public const string InspectionIntervalEditText = "InsEdt";
            public const string ExpiryEvaluationTypeStaticText = "ExEvalLbl";
            public const string ExpiryEvaluationTypeComboBox = "ExpEval";
            public const string ExpiryEvaluationTemplateStaticText = "ExETLbl";
            public const string ExpiryTemplateEdit = "ExpETmp";

            public const string FixedOverheadStaticText = "FInsLbl";
            public const string FixedOverheadEditText = "FInsEdt";
            public const string FixedPercentageOverheadStaticText = "VInsLbl";
            public const string FixedPercentageOverheadEditText = "VInsEdt";
            /// <summary>
            /// Unlike the other overhead UIDs, the variable overhead label and edit use numeric
            /// UIDs; they must be used exactly as given.
            /// </summary>
            public const string VariableOverheadStaticText = "1000001";
            public const string VariableOverheadEditText = "1000002";
            public const string VariablePercentageOverheadStaticText = "VpInsLbl";
            public const string VariablePercentageOverheadEditText = "VpInsEdt";

            /// <summary>
            /// The batch queue and the SAP status blocks each have their own inherit check box,
            /// separate from the general HierCbx.
            /// </summary>
            public const string InheritBatchQueue = "HierQCbx";
            public const string BatchQueueStaticText = "btmquSt";
            public const string BatchQueueEditText = "btchQu";

            public const string InheritSapStatus = "HierSCbx";
            /// <summary>
            /// Status and QC settings are split by document origin: one label and combo pair each
            /// for SAP receipt documents (GR prefix) and one each for ProcessForce receipt
            /// documents (PF prefix).
            /// </summary>
            public const string BatchStatusForSapReceiptDocumentsStaticText = "GRBSLBl";
            public const string BatchStatusForSapReceiptDocumentsComboBox = "GRBSCbx";
            public const string QualityControlForSapReceiptDocumentsStaticText = "GRQALBl";
            public const string QualityControlForSapReceiptDocumentsComboBox = "GRQACbx";
            public const string BatchStatusForProcessForceReceiptDocumentsStaticText = "PFBSLBl";
            public const string BatchStatusForProcessForceReceiptDocumentsComboBox = "PFBSCbx";
            public const string QualityControlForProcessForceReceiptDocumentsStaticText = "PFQALBl";
            public const string QualityControlForProcessForceReceiptDocumentsComboBox = "PFQACbx";

            public const string InheritFormulasCBX = "HFormCbx";
            public const string ItemsStatic = "FItemsLbl";
            public const string ItemsEdit = "FItemsEdt";
            public const string CoProductsStatic = "FCoProdLbl";
            public const string CoProductsEdit = "FCoProdEdt";
            public const string ScrapStatic = "FScrapLbl";
            public const string ScrapEdit = "FScrapEdt";
            public const string PhantomStatic = "FPhanLbl";
            public const string PhantomEdit = "FPhanEdt";
            public const string YieldStatic = "FYdLbl";
            public const string YieldEdit = "FYdEdt";
            public const string CoProductYieldStatic = "FCoPrYdLbl";
            public const string CoProductYieldEdit = "FCoPrYdEdt";
            public const string ByProductYieldStatic = "FByPrYdLbl";
            public const string ByProductYieldEdit = "FByPrYdEdt";
            public const string ScrapYieldStatic = "FScYdLbl";
            public const string ScrapYieldEdit = "FScYdEdt";
            /// <summary>
            /// There are eight U_ names, one per formula Static/Edit pair above and in the same
            /// order. Their values are distinct from the edit UIDs.
            /// </summary>
            public const string U_ItemsFormulaUDS = "U_IGItems";
            public const string U_CoProductFormulaUDS = "U_IGCoProd";
            public const string U_ScrapFormulaUDS = "U_IGScrap";
            public const string U_PHantomFormulaUDS = "U_IGPhan";
            public const string U_YieldFormulaUDS = "U_IGYd";
            public const string U_CoProductYieldFormulaUDS = "U_IGCoPrYd";
            public const string U_BYProductYieldFormulaUDS = "U_IGByPrYd";
            public const string U_ScrapYieldFormulaUDS = "U_IGScYd";

            /// <summary>
            /// Despite the U_ prefix on the member names, these three values are plain control
            /// UIDs, not U_ field names.
            /// </summary>
            public const string U_InheritFromGenSet = "inhFrmCbx";
            public const string U_BatchCreate = "btchCrCbx";
            public const string U_GenBatchPoint = "BCrtecom";
            public const string ProcessForceTab = "DORBEFEN_Tab";

            /// <summary>
            /// Default costing consists of an inherit check box, then a type label and combo, two
            /// price-list mode controls and the default price list combo.
            /// </summary>
            public const string InheritTypeFromGeneralSettingsCheckBox = "InhDCDType";
            public const string DefaultCostingTypeStaticText = "DCDTypeLbl";
            public const string DefaultCostingTypeComboBox = "DCDTypeCmb";
            public const string PriceListModeGL = "PrLstGL";
            public const string PriceListModeCT = "PrLstCT";
            public const string DefaultPriceListIdComboBox = "DCDPLIdCmb";

            /// <summary>
            /// UIDs for the batch details tab. The tab, its rectangle and the ExpDsE/ConDsE date
            /// edits are new here, and wpexEdt is declared only here. The other four (HierCbx,
            /// ConDateCbx, wpcoEdt, ExpDateCbx) repeat values from Controls.
            /// </summary>
            public class BatchTreacebility
            {
                public const string BatchDetailsTab = "idtBatTab";
                public const string Rectangle = "idtBatRct";
                public const string EspiryDateEdit = "ExpDsE";
                public const string ConsumeDateEdit = "ConDsE";
                public const string inheitCBX = "HierCbx";
                public const string ConsumeDateCheckBox = "ConDateCbx";
                public const string WConsumeDateEdit = "wpcoEdt";
                public const string EspiryDateCheckBox = "ExpDateCbx";
                public const string WEspiryDateEdit = "wpexEdt";
            }
        }
    }
}
