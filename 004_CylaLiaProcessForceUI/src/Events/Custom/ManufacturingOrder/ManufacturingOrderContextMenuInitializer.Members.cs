// The fields of the manufacturing order's context menu initializer that its callers read: the menu manager,
// the form and row of the last right click, the lines it notes per form for the menu handlers, and the ids of
// its menu entries, each the id the order's menu handler pieces (.2, .15, .27) test the clicked entry against.

using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderContextMenuInitializer
    {
        private readonly ContextMenuManager _contextMenuManager;
        private Form form;
        /// <summary>The row of the last right click (the menu handlers read it after the click).</summary>
        internal static int RowNr;
        /// <summary>Whether the order's item makes its batch at the start; read once per right click.</summary>
        private bool? batchAtStart;

        /// <summary>By form UID: the matrix and the zero-based line of the last right click on a line with a substitute.</summary>
        internal static readonly Dictionary<string, Tuple<string, int>> SubstitutesRowNumbers = new Dictionary<string, Tuple<string, int>>();
        /// <summary>By form UID: the one-based raw material line for which a QC test may be made (0: none).</summary>
        internal static readonly Dictionary<string, int> QCTestRowNumbersRawMaterials = new Dictionary<string, int>();
        /// <summary>By form UID: the one-based operation line for which a QC test may be made (0: none).</summary>
        internal static readonly Dictionary<string, int> QCTestRowNumbersOperations = new Dictionary<string, int>();

        // A judgement (no file gives the list): the statuses the same method's own enum check lets through
        // (S, F, N, R, C), i.e. every status but closed.
        private static readonly List<string> CorrectStatusesForQCTest = new List<string> { "NS", "SC", "RL", "ST", "FI" };
        // A judgement (no file gives the list): the open statuses (P, C, R, S) the initializer's other
        // order-wide entries (refresh planned costs, semi products) allow.
        private static readonly List<ManufacturingOrderStatus> MorStatusThatAllowsScheduling = new List<ManufacturingOrderStatus>
        {
            ManufacturingOrderStatus.NotScheduled, ManufacturingOrderStatus.Scheduled, ManufacturingOrderStatus.Released, ManufacturingOrderStatus.Started
        };

        // The ids the menu handler's pieces test (.27 unless noted).
        private const string AddActivity = "DORBEFEN_MORAddActVty";
        private const string ActivityReport = "DORBEFEN_MORActRpt";
        private const string RecalcOperationTimes = "DORBEFEN_ReclcOperations";
        private const string RecalcTree = "DORBEFEN_ReclcTree";
        private const string MakeSemiProducts = "DORBEFEN_MOR_SemiProducts";
        // The caption of the operation relations entry, as the routing and BOM technology screens name it.
        private const string OpenOperationRelations = "DORBEFEN_OpenOperationRelations";
        private const string OperOperationRelationPert = "DORBEFEN_OpOperRel";
        private const string InventoryAdjustment = "DORBEFEN_InvAdj";
        private const string InventoryGenExit = "DORBEFEN_forProd";
        private const string InventoryGenExitRework = "DORBEFEN_forProdRwrk";
        private const string InventoryGenEntry = "DORBEFEN_fromProd";
        private const string InventoryGenEntryC = "DORBEFEN_fromProdCoproduct";
        private const string InventoryGenEntryS = "DORBEFEN_fromProdScrap";
        private const string InventoryGenEntryAll = "DORBEFEN_fromProdAll";
        private const string MaterialsShortage = "DORBEFEN_MOR_MATERIALS_SHORTAGE";
        private const string AvailableToPromise = "DORBEFEN_AvailableToPromise";
        private const string ExplodePhantomItem = "DORBEFEN_MOR_ITEMeXPLODE";
        private const string CreateQualityControlTestFinalGood = "DORBEFEN_MOR_CreateQCT";
        private const string CreateQualityControlTestRawMaterial = "DORBEFEN_MOR_CreateQCTRawMaterial";
        private const string CreateQualityControlTestOperation = "DORBEFEN_MOR_CreateQCTOper";
        private const string OpenQualityControlTestFinalGood = "DORBEFEN_MOR_OpenQCTest";
        private const string OpenQualityControlTestMOR = "DORBEFEN_MOR_OpenQCTestMOR";
        private const string OpenQualityControlTestOperation = "DORBEFEN_MOR_OpenQCTestOperation";
        private const string OpenQualityControlTestRawMaterial = "DORBEFEN_MOR_OpenQCTestRawMaterial";
        private const string OpenOperationBindForm = "DORBEFEN_MOR_OPRBindOpen";
        // .2: the transfers, and as drafts (the requests).
        private const string TransferComponents = "TransferComponents";
        private const string TransferAllComponents = "TransferAllComponents";
        private const string TransferComponentsRequest = "TransferComponentsDraft";
        private const string TransferAllComponentsRequest = "TransferAllComponentsDraft";
        private const string SubContractingRpt = "SubCntrReports";
        private const string SubContractingMaterialRpt = "SubCntrMatReports";
        private const string CreatePurchaseOrderForService = "SubCntrCrtPO";
        private const string CreatePurchaseRequestForService = "SubCntrCrtPR";
        private const string OpenTimeRecReport = "DORBEFEN_MORTRRpt";
        private const string OpenQuantityTimeBookingReport = "DORBEFEN_MORQTRRpt";
        private const string ActualTasksReport = "DORBEFEN_MORATReport";
        private const string PickOrderForOperation = "DORBEFEN_MOROprHead";
        private const string PickOrderSelectedForOperation = "DORBEFEN_MOROprRow";
        private const string PickReceiptForOperation = "DORBEFEN_MORRcptOprHead";
        private const string PickReceiptSelectedForOperation = "DORBEFEN_MORRcptOprRow";
        // .15.
        private const string ItemPropertiesMenuOption = "DORBEFEN_ItemProperties";
        // The id the documents' context menu initializers give it.
        internal const string ShowMRPRelationMap = "shwMRLM";
        // .2: the substitutes entries, under the ids the bill of materials' initializer gives the same entries.
        internal const string SubstitutesSubMenuId = "DORBEFEN_SITMNU";
        internal const string EditSubstitutesMenuId = "DORBEFEN_BomSubMenu";
        internal const string SubstitutesReportMenuId = "DORBEFEN_RepSubMenu";
    }
}
