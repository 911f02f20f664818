/*
 * Collects the identifiers used with the item master data form and the change-tracking types kept
 * for an item. ItemMasterDataForm itself holds only constants: the form type, an XML definition
 * path, item and column UIDs, data source and choose-from-list names, and translation keys. It
 * also has four static dictionaries keyed by string, whose state is shared across the whole
 * process. ItemCostUpdateStatus, ItemPlaningDataUpdateStatus and InventoryDataUpdateStatus hold
 * per-item values, where null means nothing is recorded. The last two can ask the user, through a
 * Yes/No message box, whether to synchronize, and store the answer in SynchronizeData for later
 * code to read.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.ItemStandards;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Forms.SAP.Common;
using CylaLia.ProcessForce.UI.Forms.SAP.Forms;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.ItemCostingLib;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CylaLia.Core.Helpers;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using Log = CylaLia.Core.UI.Events.LogHelper;

namespace CylaLia.ProcessForce.UI.Forms.SAP.ItemMasterData
{
    /// <summary>
    /// The class is not declared static, but it holds only constants, nested classes and static
    /// fields.
    /// </summary>
    class ItemMasterDataForm
    {
        #region FormIdentifiers

        public const string FormTypeEx = "150";
        public const string FormXmlDefinitionPath = @"UI/Forms/SAP/ItemMasterData/DORBEFEN_ItemMasterDataForm.xml";
        /// <summary>
        /// These dictionaries are static, so each one is shared by every form instance and thread
        /// in the process. Entries stay until the code that fills them removes them, and the
        /// meaning of the string key is set by that code.
        /// </summary>
        public static Dictionary<string, string> ItemCodes = new Dictionary<string, string>();
        /// <summary>
        /// Each value lists warehouse costs, each with its own changed flag.
        /// </summary>
        public static Dictionary<string, ItemCostUpdateStatus> ItemCostStatus = new Dictionary<string, ItemCostUpdateStatus>();
        /// <summary>
        /// Planning and inventory values per key, each with its own synchronization answer.
        /// </summary>
        public static Dictionary<string, ItemPlaningDataUpdateStatus> ItemPlaningDataStatus = new Dictionary<string, ItemPlaningDataUpdateStatus>();
        public static Dictionary<string, InventoryDataUpdateStatus> ItemInventoryDataStatus = new Dictionary<string, InventoryDataUpdateStatus>();

        /// <summary>
        /// Item UIDs grouped as items of the SAP form. PlanningMethodComboBox "73" and
        /// ProcurementMethodComboBox "49" repeat values from Controls.PlanningData, so both
        /// constants name the same items.
        /// </summary>
        internal class SAPControls
        {
            public const string NumberOfResourceComponents_label = "1880000009";
            public const string NumberOfResourceComponents_editBox = "1880000010";

            public const string BomTypeStaticText = "1880000005";
            public const string BomTypeEditText = "1880000006";

            public const string AttachmentsFolder = "1320002069";
            
            internal class Warehouses
            {
                /// <summary>
                /// This is the same UID as Controls.InventoryData.InventoryMatrix, so both name one
                /// matrix.
                /// </summary>
                public const string Matrix = "28";

                /// <summary>
                /// Column UIDs carry the U_ prefix of SAP user-defined fields. Each one has a
                /// choose-from-list of the same role in ChooseFromLists.Warehouses.
                /// </summary>
                internal class Columns
                {
                    public const string DistributionRule1 = "U_OcrCode";
                    public const string DistributionRule2 = "U_OcrCode2";
                    public const string DistributionRule3 = "U_OcrCode3";
                    public const string DistributionRule4 = "U_OcrCode4";
                    public const string DistributionRule5 = "U_OcrCode5";
                    public const string ProjectCode = "U_ProjectCode";
                }
            }

            public const string PlanningMethodStaticText = "95";
            public const string PlanningMethodComboBox = "73";
            public const string ProcurementMethodStaticText = "169";
            public const string ProcurementMethodComboBox = "49";
            public const string GlAccountStaticText = "76";
            public const string GlAccountComboBox = "80";
        }

        /// <summary>
        /// Most UIDs here are short text ids, but PurchasingData, InventoryData and PlanningData
        /// also list numeric ones.
        /// </summary>
        internal class Controls
        {
            public const string UsableLocationsTab = "usLocTab";
            public const string UsableLocationsRectangle = "usLocRct";
            public const string UsableLocationsMatrix = "usLocMtx";
            public const string BillOfMaterialsEditText = "bomTbx";
            public const string HiddenItemCostingEditText = "HdnItcTbx";
            public const string InternalLeadTime_label = "iLeadTimL";
            /// <summary>
            /// InternalLeadTime_editBox and MaximumOrderQty_editBox hold the same strings as
            /// PlanningData.InternalLeadTimeEditText and MaximumOrderQuantityEditText.
            /// </summary>
            public const string InternalLeadTime_editBox = "iLeadTimE";
            public const string MaximumOrderQty_label = "MaxOQtLbl";
            public const string MaximumOrderQty_editBox = "MaxOQtTbx";
            public const string PackSizeStaticText = "PckSizeLbl";
            public const string PackSizeEditText = "PckSizeTbx";
            public const string InventoryLevelsFromItemDetails = "inlvdts";

            /// <summary>
            /// Each column UID equals its data table column name in
            /// DataSources.DataTables.UsableLocationsColumns.
            /// </summary>
            internal class UsableLocationsColumns
            {
                public const string RowNo = "rowNoCol";
                public const string ItemAvailableLocationCode = "iulCodCol";
                public const string IsUsed = "isUsedCol";
                public const string LocationCode = "locCodCol";
                public const string LocationSymbol = "locSmbCol";
                public const string LocationName = "locNamCol";
                public const string LocationDescription = "locDscCol";
            }

            internal class PurchasingData
            {
                public const string PreferredVendorsButton = "29";
                public const string DefaultVendorEditText = "16";
            }

            internal class InventoryData
            {
                public const string ManageInvByWhs = "83";
                public const string MinTextBox = "90";
                public const string MaxTextBox = "213";
                public const string ReqTextBox = "88";
                public const string InventoryMatrix = "28";
            }

            /// <summary>
            /// These UIDs map to the properties of ItemPlaningDataUpdateStatus, one control per
            /// property.
            /// </summary>
            internal class PlanningData
            {
                public const string PlaningMethodComboBox = "73";
                public const string ProcurementMethodComboBox = "49";
                public const string ComponentWHSCombox = "234000004";
                public const string OrderIntervalComboBox = "36";
                public const string OrderMultipleEditText = "97";
                public const string LeadTimeEditText = "123";
                public const string ToleranceDaysEditText = "1320002074";
                public const string InternalLeadTimeEditText = "iLeadTimE";
                public const string MinimumOrderQuantityStaticText = "94";
                public const string MinimumOrderQuantityEditText = "104";
                public const string MaximumOrderQuantityStaticText = "MaxOQtLbl";
                public const string MaximumOrderQuantityEditText = "MaxOQtTbx";
                public const string InternalLeadTimeScopeLbl = "iltscplbl";
                public const string InternalLeadTimeScopeCbx = "iltscpcbx";
            }

            /// <summary>
            /// Each distribution rule and the project code has a label, a link button and an edit
            /// text. The choose-from-list ids for these fields are in ChooseFromLists.Costing.
            /// </summary>
            internal class Costing
            {
                public const string Folder = "CostTab";
                public const string DistributionRule1StaticText = "Dist1Lbl";
                public const string DistributionRule1LinkButton = "Dist1Lnk";
                public const string DistributionRule1EditText = "Dist1Tbx";
                public const string DistributionRule2StaticText = "Dist2Lbl";
                public const string DistributionRule2LinkButton = "Dist2Lnk";
                public const string DistributionRule2EditText = "Dist2Tbx";
                public const string DistributionRule3StaticText = "Dist3Lbl";
                public const string DistributionRule3LinkButton = "Dist3Lnk";
                public const string DistributionRule3EditText = "Dist3Tbx";
                public const string DistributionRule4StaticText = "Dist4Lbl";
                public const string DistributionRule4LinkButton = "Dist4Lnk";
                public const string DistributionRule4EditText = "Dist4Tbx";
                public const string DistributionRule5StaticText = "Dist5Lbl";
                public const string DistributionRule5LinkButton = "Dist5Lnk";
                public const string DistributionRule5EditText = "Dist5Tbx";
                public const string ProjectCodeStaticText = "ProjectLbl";
                public const string ProjectCodeLinkButton = "ProjectLnk";
                public const string ProjectCodeEditText = "ProjectTbx";
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
                public const string UsableLocations = "usLocDt";

                internal class UsableLocationsColumns
                {
                    public const string RowNo = "rowNoCol";
                    public const string ItemAvailableLocationCode = "iulCodCol";
                    public const string IsUsed = "isUsedCol";
                    public const string LocationCode = "locCodCol";
                    public const string LocationSymbol = "locSmbCol";
                    public const string LocationName = "locNamCol";
                    public const string LocationDescription = "locDscCol";
                }
            }

            internal class UserDataSources
            {
                public const string BillOfMaterialsCode = "bomCodUds";
                /// <summary>
                /// HiddenItemCosting uses a different string here than in Controls, ContextMenu and
                /// ChooseFromLists, so each kind of id is reached only through its own class.
                /// </summary>
                public const string HiddenItemCosting = "HdnItmCst";
            }
        }

        internal class ContextMenu
        {
            public const string HiddenItemCosting = "HdnItcCst";
        }

        internal class TranslationIds
        {
            /// <summary>
            /// These are keys passed to the translation lookup, not display text.
            /// </summary>
            public const string UsableLocationsTab = "DORBEFEN_ItemMasterData_UsableLocationsTabCaption";
            public const string RowNoColumn = "DORBEFEN_ItemMasterData_RowNoColumnTitle";
            public const string ItemAvailableLocationCodeColumn = "DORBEFEN_ItemMasterData_ItemUsableLocationCodeColumnTitle";
            public const string IsUsedColumn = "DORBEFEN_ItemMasterData_IsUsedColumnTitle";
            public const string LocationCodeColumn = "DORBEFEN_ItemMasterData_LocationCodeColumnTitle";
            public const string LocationSymbolColumn = "DORBEFEN_ItemMasterData_LocationSymbolColumnTitle";
            public const string LocationNameColumn = "DORBEFEN_ItemMasterData_LocationNameColumnTitle";
            public const string LocationDescriptionColumn = "DORBEFEN_ItemMasterData_LocationDescriptionColumnTitle";
        }

        internal class ChooseFromLists
        {
            public const string BillOfMaterials = "CFL_BillOfMaterials";
            public const string HiddenItemCosting = "DORBEFEN_HiddenItemCosting";

            internal class Warehouses
            {
                public const string DistributionRule1 = "CFL_OcrCode";
                public const string DistributionRule2 = "CFL_OcrCode2";
                public const string DistributionRule3 = "CFL_OcrCode3";
                public const string DistributionRule4 = "CFL_OcrCode4";
                public const string DistributionRule5 = "CFL_OcrCode5";
                public const string ProjectCode = "CFL_ProjectCode";
            }

            /// <summary>
            /// This set uses its own list ids with a Header prefix, so the Costing tab fields do
            /// not share a list with the Warehouses matrix columns.
            /// </summary>
            internal class Costing
            {
                public const string DistributionRule1 = "CFL_HeaderOcrCode";
                public const string DistributionRule2 = "CFL_HeaderOcrCode2";
                public const string DistributionRule3 = "CFL_HeaderOcrCode3";
                public const string DistributionRule4 = "CFL_HeaderOcrCode4";
                public const string DistributionRule5 = "CFL_HeaderOcrCode5";
                public const string ProjectCode = "CFL_HeaderProjectCode";
            }
        }

        #endregion
    }

    /// <summary>
    /// Holds the costs of one item per warehouse. The constructor starts the list empty, not null.
    /// </summary>
    class ItemCostUpdateStatus
    {
        public List<ItemWarehouseCostStatus> WarehouseCostStatus { get; set; }

        public ItemCostUpdateStatus()
        {
            WarehouseCostStatus = new List<ItemWarehouseCostStatus>();
        }
    }

    /// <summary>
    /// Holds one warehouse's cost and whether it is marked changed. The parameterless constructor
    /// gives an empty warehouse code, a cost of 0 and IsChanged false.
    /// </summary>
    class ItemWarehouseCostStatus
    {
        public string Warehouse { get; set; }
        public double Cost { get; set; }
        public bool IsChanged { get; set; }

        public ItemWarehouseCostStatus()
        {
            Warehouse = "";
            Cost = 0;
            IsChanged = false;
        }

        public ItemWarehouseCostStatus(string warehouse, double cost, bool isChanged)
        {
            Warehouse = warehouse;
            Cost = cost;
            IsChanged = isChanged;
        }
    }

    /// <summary>
    /// Each property stays null until set. GetChangedProperties treats any non-null one as changed,
    /// so a value set back to null drops out of the question.
    /// </summary>
    class ItemPlaningDataUpdateStatus
    {
        public string PlaningMethod { get; set; }
        public string ProcurementMethod { get; set; }
        public string ComponentWhs { get; set; }
        public int? OrderInterval { get; set; }
        public double? OrderMultiple { get; set; }
        public int? LeadTime { get; set; }
        public int? ToleranceDays { get; set; }
        public string InternalLeadTime { get; set; }
        public double? MinimumOrderQuantity { get; set; }
        public double? MaximumOrderQuantity { get; set; }
        public string InternalLeadTimeScope { get; set; }

        /// <summary>
        /// The setter is internal to the assembly. The value is false from the constructor and
        /// changes only when AskForSynchronization finds something to ask, so an earlier answer
        /// persists through a later call with no values.
        /// </summary>
        public bool SynchronizeData { get; internal set; }

        /// <summary>
        /// Builds the question lines in a fixed order, one translated label per property that holds
        /// a value. For example, with only LeadTime = 5 and InternalLeadTime = "2" set, it returns
        /// two labels, lead time then internal lead time. A value of 0 or an empty string still
        /// counts, since only null is checked.
        /// </summary>
        private List<string> GetChangedProperties()
        {
            var changedProperties = new List<string>();
            if (PlaningMethod != null)
            {
                changedProperties.Add(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_PlanningMethod"));
            }
            if (ProcurementMethod != null)
            {
                changedProperties.Add(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_ProcurementMethod"));
            }
            if (ComponentWhs != null)
            {
                changedProperties.Add(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_ComponentWH"));
            }
            if (OrderInterval.HasValue)
            {
                changedProperties.Add(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_OrderInterval"));
            }
            if (OrderMultiple.HasValue)
            {
                changedProperties.Add(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_OrderMultiple"));
            }
            if (LeadTime.HasValue)
            {
                changedProperties.Add(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_LeadTime"));
            }
            if (ToleranceDays.HasValue)
            {
                changedProperties.Add(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_ToleranceDays"));
            }
            if (InternalLeadTime != null)
            {
                changedProperties.Add(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_InternalLeadTime"));
            }
            if (MinimumOrderQuantity.HasValue)
            {
                changedProperties.Add(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_MinimumOrderQuantity"));
            }
            if (MaximumOrderQuantity.HasValue)
            {
                changedProperties.Add(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_MaximumOrderQuantity"));
            }
            if (InternalLeadTimeScope != null)
            {
                changedProperties.Add(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_InternalLeadTimeScope"));
            }
            return changedProperties;
        }

        [Log]
        public void AskForSynchronization()
        {
            try
            {
                var changedProperties = GetChangedProperties();
                // With no labels, no message box is shown and SynchronizeData is left as it was.
                if (changedProperties.Count > 0)
                {
                    // The labels are joined by new lines, with two new lines before and one after,
                    // so labels A and B become NL NL A NL B NL. This text is passed as an argument
                    // to the translated question. MessageBox has default button 1 and buttons Yes
                    // and No. Only a return of 1, Yes, sets SynchronizeData true.
                    SynchronizeData = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_SyncDataQuestion", String.Format("{0}{0}{1}{0}", Environment.NewLine, String.Join(Environment.NewLine, changedProperties))), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1;
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and rethrows it, so callers still see it. SynchronizeData
                // keeps its earlier value if the message box fails.
                Log.Message(ex);
                throw;
            }
        }

        /// <summary>
        /// Starting at false means nothing is synchronized unless the user answers Yes.
        /// </summary>
        public ItemPlaningDataUpdateStatus()
        {
            SynchronizeData = false;
        }
    }

    /// <summary>
    /// Minimum, maximum and required quantities for one warehouse, where null means not set.
    /// </summary>
    class MinMaxReqElem
    {
        public double? MinQty { get; set; }
        public double? MaxQty { get; set; }
        public double? ReqQty { get; set; }
    }

    class InventoryDataUpdateStatus
    {
        /// <summary>
        /// The dictionary starts empty, but the public setter can still assign null, which
        /// GetChangedProperties checks for.
        /// </summary>
        public Dictionary<string, MinMaxReqElem> WhsElems { get; set; } = new Dictionary<string, MinMaxReqElem>();
        public bool? IsManagedByWhs { get; set; }
        public double? MinQty { get; set; }
        public double? MaxQty { get; set; }
        public double? ReqQty { get; set; }

        public bool SynchronizeData { get; internal set; }

        private List<string> GetChangedProperties()
        {
            var changedProperties = new List<string>();

            // Returns at most one entry, added whenever any flag, quantity or warehouse entry is
            // present. The question therefore covers inventory data as a whole and does not list
            // fields. IsManagedByWhs = false still counts, because only HasValue is checked.
            if (IsManagedByWhs.HasValue || (MinQty.HasValue || MaxQty.HasValue || ReqQty.HasValue || (WhsElems != null && WhsElems.Count > 0)))
            {
                // a ten empty String reprezentuje inventory data s ktorych nie bedziemy sie tlumaczyc w formatce
                changedProperties.Add(String.Empty);
            }

            return changedProperties;
        }

        [Log]
        public void AskForSynchronization()
        {
            try
            {
                var changedProperties = GetChangedProperties();
                if (changedProperties.Count > 0)
                {
                    // This follows the same message box flow as the planning data question, but
                    // uses the inventory question text. The argument is the single entry framed by
                    // the same new lines.
                    SynchronizeData = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ItemMasterData_SyncInvDataQuestion", String.Format("{0}{0}{1}{0}", Environment.NewLine, String.Join(Environment.NewLine, changedProperties))), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1;
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and rethrows it, leaving SynchronizeData as it was.
                Log.Message(ex);
                throw;
            }
        }
        /// <summary>
        /// SynchronizeData starts false, so inventory data is synchronized only after a Yes answer.
        /// </summary>
        public InventoryDataUpdateStatus()
        {
            SynchronizeData = false;
        }
    }
}
