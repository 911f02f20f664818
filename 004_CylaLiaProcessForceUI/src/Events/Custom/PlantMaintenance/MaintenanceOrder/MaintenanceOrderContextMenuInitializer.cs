/*
 * Builds and gates the right-click menu of the "DORBEFEN_MainOrd" maintenance order form. The
 * constructor registers seven entries with a ContextMenuManager, and each entry has a predicate
 * that is checked again on every right-click. OnRightClickBefore runs those predicates through
 * BeforeRightClickEx, adds matrix entries when the click is on one of the listed matrices, and
 * then calls FinalInitializeMenu. OnRightClickAfter hands off to AfterRightClickEx and then
 * releases the form. Several predicates do more than check: when no UDO is passed in, they load
 * the maintenance order from the form, and they store data for the clicked checklist row in two
 * internal static dictionaries.
 */
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    using API.Core.Factory;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Events.Helpers;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
    using SAPbouiCOM;
    using System;
    using MaintenanceOrderDocument = CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder.MaintenanceOrder;

    /// <summary>
    /// Both event overrides compare formTypeEx with this same form type and do nothing for any
    /// other form.
    /// </summary>
    [EnableEvent("DORBEFEN_MainOrd")]
    internal class MaintenanceOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Holds the menu definitions built once in the constructor, which every right-click on
        /// this instance reuses.
        /// </summary>
        private readonly ContextMenuManager _contextMenuManager;
        /// <summary>
        /// Cached configuration flag. It stays null until the first CheckValidStatus call with
        /// headerReceipt set, and after that this instance never reads it again.
        /// </summary>
        private bool? batchAtStart;

        /// <summary>
        /// Keyed as "{form.UniqueID}_{menu ID}", for example
        /// "F_5_DORBEFEN_MaintainableItem_CreateMeterReading". An enabling check overwrites the
        /// entry each time it passes, and this class never removes entries.
        /// </summary>
        internal static Dictionary<string, MeterReadingData> MeterReadingsData = new Dictionary<string, MeterReadingData>();
        /// <summary>
        /// Uses the same key scheme. The inspection reading entry and the records history entry
        /// both write here, and only the menu ID suffix tells them apart.
        /// </summary>
        internal static Dictionary<string, InspectionReadingData> InspectionReadingsData = new Dictionary<string, InspectionReadingData>();

        public MaintenanceOrderContextMenuInitializer() : base()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // Each entry pairs a menu ID with a predicate. The duplicate entry is enabled only in
            // OK mode and only when no item is under the cursor (ItemUID is empty).
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_Duplicate", "DORBEFEN_Duplicate", ContextMenuType.String, ContextMenuItemType.Static, IsDuplicateMenuItemEnabled), 1);
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_SUBPickPack", "DORBEFEN_SUBPickPack", ContextMenuType.SubMenu, ContextMenuItemType.Static, IsIssueForProductionMenuItemEnabled), 2);
            // This entry and the next pass "DORBEFEN_SUBPickPack", the ID of the submenu
            // registered above, as an extra argument. Their own predicates are checked separately
            // from the submenu's OK-mode check.
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_MaintenanceOrderIssueToMaintenance", "DORBEFEN_MaintenanceOrderIssueToMaintenance", ContextMenuType.String, ContextMenuItemType.Static, IsInventoryItemEnabled, "DORBEFEN_SUBPickPack"), 21);
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_MOR_Documents_Adjustment", "DORBEFEN_MOR_Documents_Adjustment", ContextMenuType.String, ContextMenuItemType.Static, IsDocumentAdjustmentMenuItemEnabled, "DORBEFEN_SUBPickPack"), 22);
            // The three checklist entries are enabled only for clicks on the "CheckMtx" matrix.
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_MaintainableItem_CreateMeterReading", "DORBEFEN_MaintainableItem_CreateMeterReading", ContextMenuType.String, ContextMenuItemType.Static, IsMeterReadingMenuItemEnabled), 3);
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_MaintainableItem_CreateInspectionReading", "DORBEFEN_MaintainableItem_CreateInspectionReading", ContextMenuType.String, ContextMenuItemType.Static, IsInspectionReadingMenuItemEnabled), 3);
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_MaintainableItem_ShowRecordsHistory", "DORBEFEN_MaintainableItem_ShowRecordsHistory", ContextMenuType.String, ContextMenuItemType.Static, IsRecordsHistoryMenuItemEnabled), 3);
        }

        #region HelperMethods

        /// <summary>
        /// Enabled only when the event has no row (Row is -1). It reads the document ID text box
        /// and lets CheckValidStatus decide using that value and the form mode.
        /// </summary>
        private bool IsInventoryItemEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.Row == -1)
            {
                Items oItems = form.Items;
                Item oItemDocId = oItems.Item("DocIdTbx");
                EditText dOcIdTbx =
                    oItemDocId.Specific as EditText;
                // The finally block releases all three COM wrappers even if CheckValidStatus
                // throws, for example when the text box value cannot be converted to an integer.
                try
                {
                    var maintenanceOrderDocEntryValue = dOcIdTbx.Value;
                    return CheckValidStatus(maintenanceOrderDocEntryValue, form.Mode);
                }
                finally
                {
                    Memory.ReleaseComObject(dOcIdTbx, oItemDocId, oItems);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false outside OK mode before any database query runs. Without headerReceipt, the
        /// statuses "RL" and "ST" return true. With headerReceipt, "RL" returns true only when
        /// batchAtStart is not true, "ST" returns true, and any other status falls through to the
        /// final check, which returns false. Example: headerReceipt true, status "RL",
        /// configuration returns "T", result false.
        /// </summary>
        private bool CheckValidStatus(string maintenanceOrderDocEntryValue, BoFormMode maintenanceOrderFormMode, bool headerReceipt = false)
        {
            if (maintenanceOrderFormMode != BoFormMode.fm_OK_MODE) return false;
            string maintenanceOrderStatus = GetMaintenanceOrderStatusFromDB(Convert.ToInt32(maintenanceOrderDocEntryValue));

            if (headerReceipt)
            {
                if (!batchAtStart.HasValue)
                {
                    // Only an exact "T" result sets the flag to true; any other result caches
                    // false.
                    batchAtStart = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_GenBatchPoint", "U_BatchCreate", "Y") == "T";
                }

                switch (maintenanceOrderStatus)
                {
                    case "RL":
                        return batchAtStart != true;
                    case "ST":
                        return true;
                    default:
                        break;
                }
            }

            // Reached when headerReceipt is false, or for a status other than RL or ST. In the
            // second case it always yields false.
            if (maintenanceOrderStatus == "RL" || maintenanceOrderStatus == "ST")
            {
                return true;
            }
            return false;
        }

        private string GetMaintenanceOrderStatusFromDB(int docEntry)
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OMTR";
            queryManager.SetSimpleResultFields("U_MOStatus");

            queryManager.SetSimpleWhereFields("DocEntry");

            using (var recordSet = queryManager.ExecuteSimpleParameters(string.Empty, docEntry))
            {
                if (recordSet.RecordCount == 0)
                {
                    return string.Empty;
                }
                return recordSet.Fields.Item(0).Value;
            }
        }

        /// <summary>
        /// Enabled only for clicks on matrix "DORBEFEN_MTR7" in OK mode, and only for lines that
        /// IsDocumentValidForAdjustment accepts.
        /// </summary>
        private bool IsDocumentAdjustmentMenuItemEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.ItemUID.Equals("DORBEFEN_MTR7") && form.Mode == BoFormMode.fm_OK_MODE)
            {
                var mtx = form.Items.Item("DORBEFEN_MTR7").Specific as Matrix;
                int rowNumber = eventInfo.Row;
                // The clicked row's "RowNo" cell, not the event row, picks the UDO line. A
                // non-numeric cell disables the entry.
                if (!int.TryParse(mtx.GetCellSpecific("RowNo", rowNumber).Value, out rowNumber)) return false;

                if (IsDocumentValidForAdjustment(form, udo, --rowNumber))
                {
                    // Only the enabled case writes the click's column, event type, form, item and
                    // row into the shared RightClickMenuInfo instance. A disabled check leaves
                    // whatever it held before.
                    var eventObj = RightClickMenuInfo.Instance;
                    eventObj.ColumnId = eventInfo.ColUID;
                    eventObj.EventType = eventInfo.EventType;
                    eventObj.FormUid = eventInfo.FormUID;
                    eventObj.ItemUid = eventInfo.ItemUID;
                    eventObj.Row = eventInfo.Row;
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Here udo is a plain value parameter. A UDO built from the form inside this method is
        /// therefore not handed back, and the form is reloaded on every call that receives null.
        /// </summary>
        private bool IsDocumentValidForAdjustment(Form form, IUDOBean udo, int rowNumber)
        {
            if (rowNumber < 0) return false;

            if (udo is null)
            {
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otProdMaintenanceOrder) as IMaintenanceOrder;
                (udo as UIUDOBean).LoadFromForm(form);
            }

            var moudo = (udo as IMaintenanceOrder);

            // An index past the last Documents line is rejected before SetCurrentLine is called.
            if (rowNumber > (moudo.Documents.Count - 1)) return false;

            moudo.Documents.SetCurrentLine(rowNumber);

            // Lines whose U_OperType is any of these three codes are never eligible for
            // adjustment.
            if (moudo.Documents.U_OperType != "999000002" &&
                moudo.Documents.U_OperType != "999000003" &&
                moudo.Documents.U_OperType != "30")
            {
                // The selected line's operation keys are copied into locals, so the lambda
                // compares every line with these fixed values rather than reading current-line
                // properties while the collection is enumerated.
                var oprEntry = moudo.Documents.U_OperEntry;
                var oprLine = moudo.Documents.U_OperLine;
                var oprType = moudo.Documents.U_OperType;

                // Eligible only when the line has no base entry, is not itself an adjustment, and
                // no line already adjusts it. Example: if any line has U_AdjustEntry, U_AdjustLine
                // and U_AdjustType equal to this line's entry, line and type, the entry is
                // disabled.
                if (moudo.Documents.U_BaseEntry == 0 &&
                    moudo.Documents.U_AdjustEntry == 0 &&
                    !moudo.Documents.Any(p => p.U_AdjustEntry == oprEntry && p.U_AdjustLine == oprLine && p.U_AdjustType == oprType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An empty ItemUID means the click landed on the form itself, not on an item.
        /// </summary>
        private bool IsDuplicateMenuItemEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
            => form.Mode == BoFormMode.fm_OK_MODE && eventInfo.ItemUID == "";

        /// <summary>
        /// Enables the submenu in OK mode. Its two children are still gated by their own
        /// predicates.
        /// </summary>
        private bool IsIssueForProductionMenuItemEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
            => form.Mode == BoFormMode.fm_OK_MODE;

        /// <summary>
        /// Because udo is passed by ref, a UDO built here from the form is handed back to the
        /// caller through the parameter.
        /// </summary>
        private bool IsMeterReadingMenuItemEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (!eventInfo.ItemUID.Equals("CheckMtx") || form.Mode != BoFormMode.fm_OK_MODE) return false;

            int rowNumber = eventInfo.Row;
            if (rowNumber < 0) return false;

            if (udo is null)
            {
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otProdMaintenanceOrder) as IMaintenanceOrder;
                (udo as UIUDOBean).LoadFromForm(form);
            }

            var moudo = (udo as IMaintenanceOrder);
            // Meter readings can be created only while the order is in service execution status.
            if (moudo.U_MOStatus != MaintenanceOrderStatus.moStatus_Service_Execution) return false;

            // Maps the matrix row to the checklist UDO line. A negative result means no matching
            // line, so the entry is disabled.
            int currenMoLineNum = MaintenanceOrderUITools.GetCheckListUdoRowNum(form, rowNumber);
            if (currenMoLineNum < 0) return false;

            moudo.Checklists.SetCurrentLine(currenMoLineNum);

            // Only meter-measurement checkpoints that are not completed and have a meter type
            // qualify.
            if (moudo.Checklists.U_Type != CheckpointType.chckpType_MeterMeasurement) return false;
            if (moudo.Checklists.U_Completed == YesNoType.ynt_Yes) return false;

            string MeterType = moudo.Checklists.U_MeterType;
            if (string.IsNullOrEmpty(MeterType)) return false;

            ((udo as MaintenanceOrderDocument)).UpdateChecklistDataSources(false);

            // Copies the selected checklist line into the reading data. Done and IsCorrection
            // start as No, and CreatedFrom marks an order checklist as the source. The DS_
            // properties are read after UpdateChecklistDataSources has been called.
            var meterReadingData = new MeterReadingData()
            {
                MoDocEntry = moudo.DocEntry,
                ChecklistLineNum = moudo.Checklists.U_LineNum,
                MiCode = moudo.Checklists.U_MICode,
                PhysicalMICode = moudo.Checklists.DS_PhysicalMICode,
                MeterType = MeterType,
                EntryType = moudo.Checklists.DS_EntryType,
                MeterUnit = moudo.Checklists.DS_MeterUnit,
                CheckpointCode = moudo.Checklists.U_CheckCode,
                CheckScope = moudo.Checklists.U_CheckScope,
                Done = YesNoType.ynt_No,
                RequiredEntry = moudo.Checklists.U_RequiredEntry,
                FollowUp = moudo.Checklists.U_FollowUp,
                SourceFollowUp = moudo.Checklists.U_SourceFollowUp,
                MemoFollowUp = moudo.Checklists.U_MemoFollowUp,
                Remarks = moudo.Checklists.U_Remarks,
                TemplateMO = moudo.Checklists.U_TemplateMO,
                MainOrderStatus = moudo.Checklists.U_MainOrderStatus,
                MainOrderPriority = moudo.Checklists.U_MainOrderPriority,
                CreatedFrom = CreatedFromType.ReadingDocument_MOChecklist,
                ReadingDocEntry = moudo.Checklists.U_ReadingDocNo,
                MeterReadingStatus = MeterReadingStatusConverter.ToStatus(moudo.Checklists.U_MRStatus),
                IsCorrection = YesNoType.ynt_No
            };


            // Fills in last-reading details through ref. If the result is not IsOk, the entry is
            // disabled and nothing is stored.
            MeterReadingTools.GetLastReadingData(string.Empty, ref meterReadingData);

            if (!meterReadingData.IsOk) return false;

            // For a form with UniqueID "F_5", the key is
            // "F_5_DORBEFEN_MaintainableItem_CreateMeterReading". An existing entry is replaced
            // rather than added twice.
            string sourceFormType = string.Format("{0}_{1}", form.UniqueID, "DORBEFEN_MaintainableItem_CreateMeterReading");
            if (MeterReadingsData.ContainsKey(sourceFormType))
                MeterReadingsData[sourceFormType] = meterReadingData;
            else
                MeterReadingsData.Add(sourceFormType, meterReadingData);

            return true;
        }

        /// <summary>
        /// The counterpart of the meter check: it accepts any checkpoint type except meter
        /// measurement, under the same OK-mode, status, row and not-completed conditions. Unlike
        /// the meter path, it has no last-reading lookup that can disable it.
        /// </summary>
        private bool IsInspectionReadingMenuItemEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (!eventInfo.ItemUID.Equals("CheckMtx") || form.Mode != BoFormMode.fm_OK_MODE) return false;

            int rowNumber = eventInfo.Row;
            if (rowNumber < 0) return false;

            if (udo is null)
            {
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otProdMaintenanceOrder) as IMaintenanceOrder;
                (udo as UIUDOBean).LoadFromForm(form);
            }

            var moudo = (udo as IMaintenanceOrder);
            if (moudo.U_MOStatus != MaintenanceOrderStatus.moStatus_Service_Execution) return false;

            int currenMoLineNum = MaintenanceOrderUITools.GetCheckListUdoRowNum(form, rowNumber);
            if (currenMoLineNum < 0) return false;

            moudo.Checklists.SetCurrentLine(currenMoLineNum);

            if (moudo.Checklists.U_Type == CheckpointType.chckpType_MeterMeasurement) return false;
            if (moudo.Checklists.U_Completed == YesNoType.ynt_Yes) return false;

            string mdCode = moudo.Checklists.U_MICode;
            // An empty MICode disables the entry before any data sources are updated.
            if (string.IsNullOrEmpty(mdCode)) return false;

            ((udo as MaintenanceOrderDocument)).UpdateChecklistDataSources(false);

            // Copies the selected checklist line, including its inspection document number and
            // status, into the inspection reading data.
            var inspectionReadingData = new InspectionReadingData()
            {
                DocEntry = moudo.DocEntry,
                ChecklistLineNum = moudo.Checklists.U_LineNum,
                MiCode = mdCode,
                AspectPointId = moudo.Checklists.U_AspectPointId,
                UnitOfMesure = moudo.Checklists.DS_UoM,
                CheckCode = moudo.Checklists.U_CheckCode,
                CheckScope = moudo.Checklists.U_CheckScope,
                CheckpointType = moudo.Checklists.U_Type,
                RequiredEntry = moudo.Checklists.U_RequiredEntry,
                FollowUp = moudo.Checklists.U_FollowUp,
                SourceFollowUp = moudo.Checklists.U_SourceFollowUp,
                MemoFollowUp = moudo.Checklists.U_MemoFollowUp,
                Remarks = moudo.Checklists.U_Remarks,
                TemplateMainOrder = moudo.Checklists.U_TemplateMO,
                MainOrderStatus = moudo.Checklists.U_MainOrderStatus,
                MainOrderPriority = moudo.Checklists.U_MainOrderPriority,
                InspectionDocumentNumber = moudo.Checklists.U_InspectionDocNo,
                InspectionReadingStatus = InspectionReadingStatusConverter.ToStatus(moudo.Checklists.U_InspStatus)
            };


            // Stored under the inspection-reading menu ID, which keeps it separate from the
            // records history entry in the same dictionary.
            string sourceFormType = string.Format("{0}_{1}", form.UniqueID, "DORBEFEN_MaintainableItem_CreateInspectionReading");
            if (InspectionReadingsData.ContainsKey(sourceFormType))
                InspectionReadingsData[sourceFormType] = inspectionReadingData;
            else
                InspectionReadingsData.Add(sourceFormType, inspectionReadingData);

            return true;
        }

        /// <summary>
        /// Has no order-status or completed check, so history is offered for finished lines too, as
        /// long as the form is in OK mode and the click is on a "CheckMtx" row.
        /// </summary>
        private bool IsRecordsHistoryMenuItemEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (!eventInfo.ItemUID.Equals("CheckMtx") || form.Mode != BoFormMode.fm_OK_MODE) return false;

            int rowNumber = eventInfo.Row;
            if (rowNumber < 0) return false;

            if (udo is null)
            {
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otProdMaintenanceOrder) as IMaintenanceOrder;
                (udo as UIUDOBean).LoadFromForm(form);
            }

            var moudo = (udo as IMaintenanceOrder);

            int currenMoLineNum = MaintenanceOrderUITools.GetCheckListUdoRowNum(form, rowNumber);
            if (currenMoLineNum < 0) return false;

            moudo.Checklists.SetCurrentLine(currenMoLineNum);

            // Meter-measurement lines look up meter reading documents, and all other lines look up
            // inspection reading documents, by order DocEntry and checklist line number. When the
            // lookup finds none, the entry is disabled.
            if (moudo.Checklists.U_Type == CheckpointType.chckpType_MeterMeasurement)
            {
                if (PlantMaintenanceTools
                    .GetData(MeterReadingResources.GetMeterReadingDocumentDocEnries, $"{moudo.DocEntry}", $"{moudo.Checklists.U_LineNum}")
                    .Count == 0) return false;
            }
            else if (PlantMaintenanceTools
                .GetData(InspectionReadingResources.GetInspectionReadingDocumentDocEnries, $"{moudo.DocEntry}", $"{moudo.Checklists.U_LineNum}")
                .Count == 0) return false;


            ((udo as MaintenanceOrderDocument)).UpdateChecklistDataSources(false);

            // Builds InspectionReadingData even for meter-measurement lines. CheckpointType
            // carries the line's type.
            var inspectionReadingData = new InspectionReadingData()
            {
                DocEntry = moudo.DocEntry,
                ChecklistLineNum = moudo.Checklists.U_LineNum,
                MiCode = moudo.Checklists.U_MICode,
                AspectPointId = moudo.Checklists.U_AspectPointId,
                UnitOfMesure = moudo.Checklists.DS_UoM,
                CheckCode = moudo.Checklists.U_CheckCode,
                CheckScope = moudo.Checklists.U_CheckScope,
                CheckpointType = moudo.Checklists.U_Type,
                RequiredEntry = moudo.Checklists.U_RequiredEntry,
                FollowUp = moudo.Checklists.U_FollowUp,
                SourceFollowUp = moudo.Checklists.U_SourceFollowUp,
                MemoFollowUp = moudo.Checklists.U_MemoFollowUp,
                Remarks = moudo.Checklists.U_Remarks,
                TemplateMainOrder = moudo.Checklists.U_TemplateMO,
                MainOrderStatus = moudo.Checklists.U_MainOrderStatus,
                MainOrderPriority = moudo.Checklists.U_MainOrderPriority,
                InspectionDocumentNumber = moudo.Checklists.U_InspectionDocNo,
                InspectionReadingStatus = InspectionReadingStatusConverter.ToStatus(moudo.Checklists.U_InspStatus)
            };


            // Stored under the records-history menu ID in InspectionReadingsData, whichever
            // reading type the line has.
            string sourceFormType = string.Format("{0}_{1}", form.UniqueID, "DORBEFEN_MaintainableItem_ShowRecordsHistory");
            if (InspectionReadingsData.ContainsKey(sourceFormType))
                InspectionReadingsData[sourceFormType] = inspectionReadingData;
            else
                InspectionReadingsData.Add(sourceFormType, inspectionReadingData);

            return true;
        }
        #endregion //HelperMethods

        #region Events

        /// <summary>
        /// The order matters: BeforeRightClickEx evaluates the registered entries first,
        /// matrix-specific entries are added only for the listed item IDs, and FinalInitializeMenu
        /// runs last for every click on this form.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MainOrd")
            {
                var oForm = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(oForm, eventInfo);

                var itemUid = eventInfo.ItemUID;
                switch (itemUid)
                {
                    case "DORBEFEN_MTR1":
                    case "DORBEFEN_MTR5":
                    case "DORBEFEN_MTR3":
                    case "DORBEFEN_MTR4":
                    case "DORBEFEN_MTR6":
                    case "DORBEFEN_MTR7":
                    case "DORBEFEN_MTR8":
                    case "CurrTools":
                    case "CurrMat":
                    case "RouteCheck":
                    case "RouteTasks":
                    case "CheckMtx":
                        // The matrix collection is initialized once, on the first click on any
                        // listed matrix, and later clicks skip this step.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                            MatrixContextMenuManager.InitializeMatrixCollection();

                        // Passes this manager's CreationManager, so the matrix entries become part
                        // of the same menu that FinalInitializeMenu completes.
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                        break;
                    default:
                        break;
                }

                _contextMenuManager.FinalInitializeMenu(oForm);
            }
        }

        /// <summary>
        /// Delegates to the manager and releases the form's COM object in finally, even if
        /// AfterRightClickEx throws.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MainOrd")
            {
                var oForm = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.AfterRightClickEx(oForm);
                }
                finally
                {
                    Memory.ReleaseComObject(oForm);
                }
            }
        }

        #endregion ///Events
    }
}
