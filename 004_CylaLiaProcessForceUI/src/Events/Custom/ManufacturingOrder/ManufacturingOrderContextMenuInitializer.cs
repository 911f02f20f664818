using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Application;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Queries;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Tools;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.Tools.ManufacturingOrderTools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using ManufacturingOrderTools = CylaLia.ProcessForce.API.Tools.ManufacturingOrderTools;
using UIApiPlugin;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder;
using SAPbobsCOM;
using DataTable = SAPbouiCOM.DataTable;
using Exception = System.Exception;
using Form = SAPbouiCOM.Form;
using Grid = SAPbouiCOM.Grid;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Registers all entries once per instance. Static entries carry a fixed id; dynamic
        /// entries pass string.Empty as the id together with a function of the form and click that
        /// builds the id when the user right-clicks. The argument after the predicate, when given,
        /// names the parent submenu; every non-null parent used here is the id of a SubMenu entry
        /// added in this constructor.
        /// </summary>
        public ManufacturingOrderContextMenuInitializer()
        {
            // This manager is the single registry that both right-click handlers later pass the
            // form to.
            _contextMenuManager = new ContextMenuManager(false);

            // Top-level entry (null parent), offered in OK, update and view modes only.
            _contextMenuManager.Add(
               new ContextMenuItem(AddActivity, "DORBEFEN_NewActivity", ContextMenuType.String,
               ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanAddActivity), null), 1
            );

            // Reuses the mode-only check of CanOpenSubcontractingProcurmentReport, so it is
            // offered in OK, update and view modes whatever the order status.
            _contextMenuManager.Add(new ContextMenuItem(ActivityReport, "DORBEFEN_RelatedActivities", ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanOpenSubcontractingProcurmentReport), null),
                1
            );

            // Its predicate also hides the entry once the form's menu already holds
            // RecalcOperationTimes, so a second right click does not add it twice.
            _contextMenuManager.Add(
                new ContextMenuItem(RecalcOperationTimes, "DORBEFEN_MOR_RecalculateOperationTimes", ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsRecalcOperationTimesMenuItemEnable), null), 2

            );

            // Submenus are enabled by AlwaysTrue; whether a child entry is offered depends on that
            // child's own predicate.
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_SUBPickPack", "DORBEFEN_SUBPickPack",
                ContextMenuType.SubMenu, ContextMenuItemType.Static,
                new ContextMenuItem.IsEnabledDelegate(AlwaysTrue), null), 2);

            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_SUBScheduling", "DORBEFEN_SUBScheduling",
                ContextMenuType.SubMenu, ContextMenuItemType.Static,
                new ContextMenuItem.IsEnabledDelegate(AlwaysTrue), null), 2);

            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_SUBTime", "DORBEFEN_SUBTime",
                ContextMenuType.SubMenu, ContextMenuItemType.Static,
                new ContextMenuItem.IsEnabledDelegate(AlwaysTrue), null), 2);

            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_SUBQC", "DORBEFEN_SUBQC",
                ContextMenuType.SubMenu, ContextMenuItemType.Static,
                new ContextMenuItem.IsEnabledDelegate(AlwaysTrue), null), 2);

            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_SUBCntr", "DORBEFEN_SUBCntr",
                ContextMenuType.SubMenu, ContextMenuItemType.Static,
                new ContextMenuItem.IsEnabledDelegate(AlwaysTrue), null), 2);

            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_SUBRpt", "DORBEFEN_SUBRpt",
                ContextMenuType.SubMenu, ContextMenuItemType.Static,
                new ContextMenuItem.IsEnabledDelegate(AlwaysTrue), null), 2);

            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_PRPRT", "DORBEFEN_PRPRT",
                ContextMenuType.SubMenu, ContextMenuItemType.Static,
                new ContextMenuItem.IsEnabledDelegate(AlwaysTrue), null), 2);

            // Parent of EditSubstitutesMenuId and SubstitutesReportMenuId registered further down.
            _contextMenuManager.Add(
                new ContextMenuItem(SubstitutesSubMenuId, "DORBEFEN_SubstituesSubMenuTitle",
                    ContextMenuType.SubMenu, ContextMenuItemType.Static,
                    new ContextMenuItem.IsEnabledDelegate(AlwaysTrue), null), 2);

            // Dynamic entry under DORBEFEN_PRPRT; its id carries the zero-based line, e.g. a click
            // on Operation row 3 gives "_MOOperProp2".
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_BOMPropForOper", ContextMenuType.String,
                    ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(IsOperationsMatrix), "DORBEFEN_PRPRT",
                    GetPropertiesForOperationMenuItemUid), 3);

            // Registered without a parent argument, so it stays at the top level; its id is
            // "_MOROPERReL" plus the clicked row minus one.
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, OpenOperationRelations, ContextMenuType.String,
                    ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(IsOperationsMatrix),
                    GetOpeartionRelationMenuItemUid), 3);

            // Four registrations share the "DORBEFEN_AddRow" title (and four share
            // "DORBEFEN_DelRow"), but each predicate accepts a different ItemUID ("Operation",
            // "OprRscGrd", "ResPrpGrd", "OperPrpGrd"), so at most one of them passes for any
            // click.
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_AddRow", ContextMenuType.String, ContextMenuItemType.Dynamic,
                    new ContextMenuItem.IsEnabledDelegate(IsOperationsMatrix), GetOperationsMatrixAddMenuItemUid), 4);

            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_DelRow", ContextMenuType.String, ContextMenuItemType.Dynamic,
                    new ContextMenuItem.IsEnabledDelegate(IsOperationsMatrix), GetOperationsMatrixDelMenuItemUid), 5);

            // Needs OK or update mode, status P, C, R or S, and Full authorization; see
            // IsRefreshPlannedCostsAvailable.
            _contextMenuManager.Add(
                new ContextMenuItem("DORBEFEN_MOR_RefreshMorPlannedCosts", "DORBEFEN_MOR_RefreshMorPlannedCosts",
                    ContextMenuType.String, ContextMenuItemType.Static,
                    new ContextMenuItem.IsEnabledDelegate(IsRefreshPlannedCostsAvailable), null), 6);

            // Offered in every mode except find and add.
            _contextMenuManager.Add(
                new ContextMenuItem("DORBEFEN_M_OPER_PLCOPERDTLS", "DORBEFEN_M_OPER_PLCOPERDTLS", ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsFormAlreadyAdded), null), 6);

            // Both substitute entries share IsSubstituteEnabled, which also records the clicked
            // matrix and line per form.
            _contextMenuManager.Add(
                new ContextMenuItem(EditSubstitutesMenuId, EditSubstitutesMenuId, ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsSubstituteEnabled),
                    SubstitutesSubMenuId), 2);

            _contextMenuManager.Add(
                new ContextMenuItem(SubstitutesReportMenuId, SubstitutesReportMenuId, ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsSubstituteEnabled),
                    SubstitutesSubMenuId), 2);



            // Resource grid entries under DORBEFEN_PRPRT keep the grid row unchanged in their ids,
            // unlike the operation entries that subtract one.
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_BOMPropForRes", ContextMenuType.String,
                    ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(IsRoutingOperationResourceGrid), "DORBEFEN_PRPRT",
                    GetPropertiesForResourceMenuItemUid), 3);

            // The recorded-values entry for resources is hidden in add and find modes, while the
            // properties entry above is only hidden in view mode.
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_RecValuForRes", ContextMenuType.String,
                    ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(IsRoutingOperationResourceGridReport), "DORBEFEN_PRPRT",
                    GetRecorderValuesResource), 3);

            // Two operation recorded-value entries share one predicate and differ only by the id
            // prefix "_RecOperV" versus "_RecOperBindingV".
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_RecValuForOper", ContextMenuType.String,
                    ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(IsOperationsRecoirdedValue), "DORBEFEN_PRPRT",
                    GetRecorderValuesOperation), 3);

            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_RecValuForOperBindings", ContextMenuType.String,
                    ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(IsOperationsRecoirdedValue), "DORBEFEN_PRPRT",
                    GetRecorderValuesOperationBindings), 3);

            // Add and delete rows for the routing operation resource grid, hidden in view mode.
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_AddRow", ContextMenuType.String, ContextMenuItemType.Dynamic,
                    new ContextMenuItem.IsEnabledDelegate(IsRoutingOperationResourceGrid),
                    GetRoutingOperationResourceGridAddMenuItemUid), 4);

            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_DelRow", ContextMenuType.String, ContextMenuItemType.Dynamic,
                    new ContextMenuItem.IsEnabledDelegate(IsRoutingOperationResourceGrid),
                    GetRoutingOperationResourceGridDelMenuItemUid), 5);

            // Add and delete rows for the resource properties grid ResPrpGrd.
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_AddRow", ContextMenuType.String, ContextMenuItemType.Dynamic,
                    new ContextMenuItem.IsEnabledDelegate(IsResourcePropertiesGrid),
                    GetResourcePropertiesGridAddMenuItemUid), 3);

            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_DelRow", ContextMenuType.String, ContextMenuItemType.Dynamic,
                    new ContextMenuItem.IsEnabledDelegate(IsResourcePropertiesGrid),
                    GetResourcePropertiesGridDelMenuItemUid), 4);

            // Add and delete rows for the operation properties grid OperPrpGrd.
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_AddRow", ContextMenuType.String, ContextMenuItemType.Dynamic,
                    new ContextMenuItem.IsEnabledDelegate(IsOperationPropertiesGrid),
                    GetOperationPropertiesGridAddMenuItemUid), 3);

            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_DelRow", ContextMenuType.String, ContextMenuItemType.Dynamic,
                    new ContextMenuItem.IsEnabledDelegate(IsOperationPropertiesGrid),
                    GetOperationPropertiesGridDelMenuItemUid), 4);

            // Offered outside add and find modes for order status P, C, R or S.
            _contextMenuManager.Add(
                new ContextMenuItem(MakeSemiProducts, "DORBEFEN_MOR_MakeSemiProducts", ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanMakeSemiProducts), null), 7);

            // Under the scheduling submenu; needs OK mode and a related order tree, see
            // CanReschduleTree.
            _contextMenuManager.Add(new ContextMenuItem(RecalcTree, "DORBEFEN_MOR_RecalculateTree", ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanReschduleTree),
                    "DORBEFEN_SUBScheduling"), 7);

            // Time recording for the whole order is only offered when the click is on no item at
            // all.
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_M_TIMEREC", "DORBEFEN_ManufacOrd_Time_Rec_Menu_Item", ContextMenuType.String,
             ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsTimeRecordingForDocumentEnable),
             "DORBEFEN_SUBTime"), 9);

            // Time recording for an operation needs a click on the Operation matrix in OK or
            // update mode.
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_M_TR_OPR", "DORBEFEN_ManufacOrd_Time_Rec_Operation_Menu_Item", ContextMenuType.String,
             ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsTimeRecordingForOperationEnable), "DORBEFEN_SUBTime"), 10);

            // Time recording for a resource needs a click on an active grid resource line whose
            // issue type is Work, on an order with status R or S.
            _contextMenuManager.Add(new ContextMenuItem("DORBEFEN_M_TR_RSC", "DORBEFEN_ManufacOrd_Time_Rec_Resource_Menu_Item", ContextMenuType.String,
             ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsTimeRecordingForResourceEnable), "DORBEFEN_SUBTime"), 11);

             // Offered for a line of the Documents matrix that has not been adjusted yet, see
             // IsDocumentValidForAdjustment.
             _contextMenuManager.Add(
                new ContextMenuItem(InventoryAdjustment, "DORBEFEN_MOR_Documents_Adjustment", ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsDocumentAdjustmentMenuItemEnabled), "DORBEFEN_SUBPickPack"), 12);
            
            // Issue and entry documents for the order need a header click, OK mode and database
            // status RL or ST.
            _contextMenuManager.Add(
                new ContextMenuItem(InventoryGenExit, "DORBEFEN_MOR_CONTEXT_MENU_IIFP_ITEM", ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsInventoryItemEnabled), "DORBEFEN_SUBPickPack"), 13);
            _contextMenuManager.Add(
                new ContextMenuItem(InventoryGenExitRework, InventoryGenExitRework, ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsInventoryItemEnabled), "DORBEFEN_SUBPickPack"), 14);
            // The header receipt entries use the ReceiptHeader predicate, which additionally hides
            // them for status RL when the item's batch settings match the cached batchAtStart
            // rule.
            _contextMenuManager.Add(
                new ContextMenuItem(InventoryGenEntry, "DORBEFEN_MOR_CONTEXT_MENU_RFP_ITEM", ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsInventoryItemEnabledReceiptHeader), "DORBEFEN_SUBPickPack"), 15);

            _contextMenuManager.Add(new ContextMenuItem(InventoryGenEntryC, "DORBEFEN_MOR_Documents_Coproduct",
                ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsInventoryItemEnabled), "DORBEFEN_SUBPickPack"), 16);

            _contextMenuManager.Add(new ContextMenuItem(InventoryGenEntryS, "DORBEFEN_MOR_Documents_Scrap", ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsInventoryItemEnabled), "DORBEFEN_SUBPickPack"), 17);

            _contextMenuManager.Add(new ContextMenuItem(InventoryGenEntryAll, "DORBEFEN_MOR_Documents_All", ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsInventoryItemEnabledReceiptHeader), "DORBEFEN_SUBPickPack"), 18);
            // Dynamic id is MaterialsShortage plus the form UID, so each open form gets its own
            // id.
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, MaterialsShortage, ContextMenuType.String,
                ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(IsMaterialsShortageMenuItemEnabled), "DORBEFEN_SUBRpt",
                GetMaterialsShortageMenuItemUid), 19);

            // Header click in OK mode only.
            _contextMenuManager.Add(new ContextMenuItem(AvailableToPromise, "DORBEFEN_MOR_AvailableToPromise",
                ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsATPMenuItemEnabled), "DORBEFEN_SUBRpt"), 20);

            // Offered on a row of the Items matrix in add or update mode when the line can be
            // exploded.
            _contextMenuManager.Add(new ContextMenuItem(ExplodePhantomItem, ExplodePhantomItem, ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanExplodeItemm), "DORBEFEN_SUBPickPack"), 21);

            // Creating a quality control test for the final good is blocked for clicks on the
            // Items and Operation matrices.
            _contextMenuManager.Add(
                new ContextMenuItem(CreateQualityControlTestFinalGood, "DORBEFEN_MOR_CreateQualityControlTestForFinalGood", ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanCreateQualityControlTestForFinalGood), "DORBEFEN_SUBQC"), 22);
            // Dynamic ids for the raw material and operation tests have the form
            // "prefix|FormUID|Row", with the row left one-based.
            _contextMenuManager.Add(
                new ContextMenuItem(CreateQualityControlTestRawMaterial, "DORBEFEN_MOR_CreateQualityControlTestForRawMaterial", ContextMenuType.String,
                    ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(CanCreateQualityControlTestForRawMaterial), "DORBEFEN_SUBQC", GetMatrixMenuCreateRawMaterialRowUid), 22);
            _contextMenuManager.Add(
                new ContextMenuItem(CreateQualityControlTestOperation, "DORBEFEN_MOR_CreateQualityControlTestForOperation", ContextMenuType.String,
                    ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(CanCreateQualityControlTestForOperation), "DORBEFEN_SUBQC", GetMatrixMenuCreateOperationRowUid), 23);

            // Both final-good and order-level open entries share one predicate: not on Items or
            // Operation, and not in add or find mode.
            _contextMenuManager.Add(
                new ContextMenuItem(OpenQualityControlTestFinalGood, "DORBEFEN_MOR_OpenQualityControlTestForFinalGood", ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanOpenQualityControlTestForFinalGood), "DORBEFEN_SUBQC"), 24);
            _contextMenuManager.Add(
               new ContextMenuItem(OpenQualityControlTestMOR, "DORBEFEN_MOR_OpenQualityControlTestForMOR", ContextMenuType.String,
                   ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanOpenQualityControlTestForFinalGood), "DORBEFEN_SUBQC"), 24);

            // The open-test entries for operations and raw materials depend only on the mode and
            // the clicked matrix, not on the row content.
            _contextMenuManager.Add(
               new ContextMenuItem(OpenQualityControlTestOperation, "DORBEFEN_MOR_OpenQualityControlTestForOperation", ContextMenuType.String,
                   ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(CanOpenQualityControlTestForOperation), "DORBEFEN_SUBQC", GetMatrixMenuOpenOperationRowUid), 24);
            _contextMenuManager.Add(
               new ContextMenuItem(OpenQualityControlTestRawMaterial, "DORBEFEN_MOR_OpenQualityControlTestForRawMaterial", ContextMenuType.String,
                   ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(CanOpenQualityControlTestForRawMaterial), "DORBEFEN_SUBQC", GetMatrixMenuOpenRawMaterialRowUid), 24);

            // Top-level entry offered in every mode except find.
            _contextMenuManager.Add(
                new ContextMenuItem(OpenOperationBindForm, "DORBEFEN_MOR_OpenOperationBind", ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanOpenOperationBindForm), null), 24);

            // All four transfer entries share CanCreateTransferComponents, so they are offered or
            // hidden together.
            _contextMenuManager.Add(
                    new ContextMenuItem(TransferComponents, TransferComponents, ContextMenuType.String,
                        ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanCreateTransferComponents), "DORBEFEN_SUBPickPack"), 25);
            _contextMenuManager.Add(
                new ContextMenuItem(TransferComponentsRequest, "TransferComponentsRequest", ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanCreateTransferComponents), "DORBEFEN_SUBPickPack"), 25);

            _contextMenuManager.Add(
                new ContextMenuItem(TransferAllComponents, TransferAllComponents, ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanCreateTransferComponents), "DORBEFEN_SUBPickPack"), 25);
            _contextMenuManager.Add(
                new ContextMenuItem(TransferAllComponentsRequest, "TransferAllComponentsRequest", ContextMenuType.String,
                    ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanCreateTransferComponents), "DORBEFEN_SUBPickPack"), 25);

            // Both subcontracting reports use the mode-only check.
            _contextMenuManager.Add(
               new ContextMenuItem(SubContractingRpt, SubContractingRpt, ContextMenuType.String,
                   ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanOpenSubcontractingProcurmentReport), "DORBEFEN_SUBCntr"), 26);
            _contextMenuManager.Add(
               new ContextMenuItem(SubContractingMaterialRpt, SubContractingMaterialRpt, ContextMenuType.String,
                   ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanOpenSubcontractingProcurmentReport), "DORBEFEN_SUBCntr"), 27);
            // Procurement document creation needs OK mode, a status other than FI or CL, and an
            // item code and revision in the header data source.
            _contextMenuManager.Add(
               new ContextMenuItem(CreatePurchaseOrderForService, CreatePurchaseOrderForService, ContextMenuType.String,
                   ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanCreateSubcontractingProcurmentDocument), "DORBEFEN_SUBCntr"), 28);
            _contextMenuManager.Add(
               new ContextMenuItem(CreatePurchaseRequestForService, CreatePurchaseRequestForService, ContextMenuType.String,
                   ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanCreateSubcontractingProcurmentDocument), "DORBEFEN_SUBCntr"), 29);

            // Reuses the mode-only check, so the report is offered in OK, update and view modes.
            _contextMenuManager.Add(new ContextMenuItem(OpenTimeRecReport, OpenTimeRecReport, ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanOpenSubcontractingProcurmentReport), "DORBEFEN_SUBTime"), 30);
            // Needs a click on a grid row whose data-table row holds a resource code.
            _contextMenuManager.Add(new ContextMenuItem(OpenQuantityTimeBookingReport, OpenQuantityTimeBookingReport, ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanOpenQuantityTimeBookingReport), "DORBEFEN_SUBTime"), 30);
            _contextMenuManager.Add(new ContextMenuItem(ActualTasksReport, ActualTasksReport, ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanOpenActualTasksReport), "DORBEFEN_SUBTime"), 30);

            // The plain pick entries need a header click (row -1); the "Selected" variants below
            // need a row of the Operation matrix.
            _contextMenuManager.Add(new ContextMenuItem(PickOrderForOperation, PickOrderForOperation, ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsFormOperationIssueEnabled), "DORBEFEN_SUBPickPack"), 30);
            // Id is PickOrderSelectedForOperation followed by the one-based clicked row.
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, PickOrderSelectedForOperation, ContextMenuType.String,
                ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(IsFormOperationRowIssueEnabled), "DORBEFEN_SUBPickPack",
                GetIssueOperationGridMenuItemUid), 30);

            _contextMenuManager.Add(new ContextMenuItem(PickReceiptForOperation, PickReceiptForOperation, ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(IsFormOperationReceiptEnabled), "DORBEFEN_SUBPickPack"), 30);
            // Receipt variant of the row entry; it looks for output lines instead of input lines.
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, PickReceiptSelectedForOperation, ContextMenuType.String,
                ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(IsFormOperationRowReceiptEnabled), "DORBEFEN_SUBPickPack",
                GetReceiptTOperationGridMenuItemUid), 30);
            // The operation relation entry is left out entirely for browser clients; it is not
            // registered, not merely disabled.
            if (ConnectionHolder.Application.ClientType != BoClientType.ct_Browser)
            {
                _contextMenuManager.Add(new ContextMenuItem(OperOperationRelationPert, OperOperationRelationPert, ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanOpenOperationRelationForm), null), 30);
            }

            // Offered when the order has a header item code, in any mode except find.
            _contextMenuManager.Add(new ContextMenuItem(ItemPropertiesMenuOption, ItemPropertiesMenuOption, ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(CanOpenItemProperties), null), 31);
            // Always enabled, in every mode and for every click.
            _contextMenuManager.Add(new ContextMenuItem(ShowMRPRelationMap, ShowMRPRelationMap, ContextMenuType.String,
                ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(AlwaysTrue), null), 32);

        }

        /// <summary>
        /// Builds "OpenQualityControlTestOperation|FormUID|Row"; e.g. row 3 on form F1 gives that
        /// prefix followed by "|F1|3". The three builders below follow the same pattern with their
        /// own prefixes.
        /// </summary>
        private string GetMatrixMenuOpenOperationRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return $"{OpenQualityControlTestOperation}|{eventInfo.FormUID}|{eventInfo.Row}";
        }

        private string GetMatrixMenuOpenRawMaterialRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return $"{OpenQualityControlTestRawMaterial}|{eventInfo.FormUID}|{eventInfo.Row}";
        }

        private string GetMatrixMenuCreateOperationRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return $"{CreateQualityControlTestOperation}|{eventInfo.FormUID}|{eventInfo.Row}";
        }

        private string GetMatrixMenuCreateRawMaterialRowUid(Form form, PContextMenuInfo eventInfo)
        {
            return $"{CreateQualityControlTestRawMaterial}|{eventInfo.FormUID}|{eventInfo.Row}";
        }

        /// <summary>
        /// Offered in any mode but find when the order has a header item code.
        /// </summary>
        private bool CanOpenItemProperties(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_FIND_MODE) return false;

            // When the caller passed no document, a manufacturing order is created, filled from
            // the form's current values and written back through the ref parameter, so the caller
            // receives the loaded document. The same pattern repeats in most predicates below.
            var udoMOR = udo as IManufacturingOrder;
            if (udo == null)
            {
                udoMOR = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
                (udoMOR as UIUDOBean).LoadFromForm(form);
                udo = udoMOR;
            }

            return !string.IsNullOrEmpty(udoMOR.U_ItemCode);
        }

        /// <summary>
        /// Offered in any mode but find when the order has a routing code.
        /// </summary>
        private bool CanOpenOperationRelationForm(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_FIND_MODE) return false;

            var udoMOR = udo as IManufacturingOrder;
            if (udo == null)
            {
                udoMOR = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
                (udoMOR as UIUDOBean).LoadFromForm(form);
                udo = udoMOR;
            }

            return !string.IsNullOrEmpty(udoMOR.U_RtgCode);
        }

        /// <summary>
        /// Header-level check: OK mode, a click outside any matrix row (Row -1), order status R or
        /// S, and at least one routing input line with an item code.
        /// </summary>
        private bool IsFormOperationIssueEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE && eventInfo.Row == -1)
            {
                string selectedStatus = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_Status", 0).Trim();
                var udoManufacturingOrder = udo as IManufacturingOrder;
                if (udo == null)
                {
                    udoManufacturingOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
                    (udoManufacturingOrder as UIUDOBean).LoadFromForm(form);
                    udo = udoManufacturingOrder;
                }
                if (udoManufacturingOrder.U_Status == ManufacturingOrderStatus.R || udoManufacturingOrder.U_Status == ManufacturingOrderStatus.S)
                {
                    if (udoManufacturingOrder.RoutingOperationInputOutput.Any(p => p.U_Direction == ItemDirection.I && !string.IsNullOrEmpty(p.U_ItemCode)))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Row-level check on the Operation matrix: the clicked operation must have at least one
        /// input line of its own.
        /// </summary>
        private bool IsFormOperationRowIssueEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Matrix rows are one-based, so Row 0 and the header value -1 are both rejected here.
            if (form.Mode == BoFormMode.fm_OK_MODE && eventInfo.Row >= 1)
            {
                string status = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_Status", 0).Trim();
                if (eventInfo.ItemUID != "Operation")
                    return false;
                var udoManufacturingOrder = udo as IManufacturingOrder;
                if (udo == null)
                {
                    udoManufacturingOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
                    (udoManufacturingOrder as UIUDOBean).LoadFromForm(form);
                    udo = udoManufacturingOrder;
                }
                if (udoManufacturingOrder.U_Status == ManufacturingOrderStatus.R || udoManufacturingOrder.U_Status == ManufacturingOrderStatus.S)
                {
                    if (eventInfo.Row >= 0)
                    {
                        udoManufacturingOrder.RoutingOperations.SetCurrentLine(eventInfo.Row - 1);
                        var oprcode = udoManufacturingOrder.RoutingOperations.U_OprCode;
                        var RtgOprCode = udoManufacturingOrder.RoutingOperations.U_RtgOprCode;
                        // An input line belongs to the operation only when both its operation code
                        // and its routing operation code match the current line.
                        if (udoManufacturingOrder.RoutingOperationInputOutput.Any(
                            p => p.U_Direction == ItemDirection.I && p.U_OprCode == oprcode && p.U_RtgOprCode == RtgOprCode))
                            return true;
                    }
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Same as the issue check above but looks for output lines (direction O) that have an item
        /// code.
        /// </summary>
        private bool IsFormOperationReceiptEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE && eventInfo.Row == -1)
            {
                string selectedStatus = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_Status", 0).Trim();
                var udoManufacturingOrder = udo as IManufacturingOrder;
                if (udo == null)
                {
                    udoManufacturingOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
                    (udoManufacturingOrder as UIUDOBean).LoadFromForm(form);
                    udo = udoManufacturingOrder;
                }
                if (udoManufacturingOrder.U_Status == ManufacturingOrderStatus.R || udoManufacturingOrder.U_Status == ManufacturingOrderStatus.S)
                {
                    if (udoManufacturingOrder.RoutingOperationInputOutput.Any(p => p.U_Direction == ItemDirection.O && !string.IsNullOrEmpty(p.U_ItemCode)))
                        return true;
                }

                return false;
            }

            return false;
        }
        /// <summary>
        /// Row-level receipt check: the clicked operation must have at least one output line
        /// matching both codes.
        /// </summary>
        private bool IsFormOperationRowReceiptEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE && eventInfo.Row >= 1)
            {
                string status = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_Status", 0).Trim();
                if (eventInfo.ItemUID != "Operation")
                    return false;
                var udoManufacturingOrder = udo as IManufacturingOrder;
                if (udo == null)
                {
                    udoManufacturingOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
                    (udoManufacturingOrder as UIUDOBean).LoadFromForm(form);
                    udo = udoManufacturingOrder;
                }
                if (udoManufacturingOrder.U_Status == ManufacturingOrderStatus.R || udoManufacturingOrder.U_Status == ManufacturingOrderStatus.S)
                {
                    if (eventInfo.Row >= 0)
                    {
                        // Converts the one-based matrix row to the zero-based line index before
                        // reading the operation codes.
                        udoManufacturingOrder.RoutingOperations.SetCurrentLine(eventInfo.Row - 1);
                        var oprcode = udoManufacturingOrder.RoutingOperations.U_OprCode;
                        var RtgOprCode = udoManufacturingOrder.RoutingOperations.U_RtgOprCode;
                        if (udoManufacturingOrder.RoutingOperationInputOutput.Any(p => p.U_Direction == ItemDirection.O && p.U_OprCode == oprcode && p.U_RtgOprCode == RtgOprCode))
                            return true;
                    }
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Offered only in add or update mode on a real line of the Items matrix; the line itself
        /// decides via CanExplode.
        /// </summary>
        private bool CanExplodeItemm(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                if (eventInfo.Row >= 1 && eventInfo.ItemUID == "Items")
                {
                    var morUdo = udo as IManufacturingOrder;
                    if (udo == null)
                    {
                        morUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
                        (morUdo as UIUDOBean).LoadFromForm(form);
                        udo = morUdo;
                    }
                    // A row past the line count, such as the new empty row, has no document line
                    // behind it and would fail in SetCurrentLine.
                    if (eventInfo.Row > morUdo.Items.Count)
                        return false;
                    // One-based row 2 selects line index 1 before asking the line whether it can
                    // explode.
                    morUdo.Items.SetCurrentLine(eventInfo.Row - 1);
                    return morUdo.Items.CanExplode();
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the header data source directly instead of loading a document; every check must
        /// pass for OK mode to return true.
        /// </summary>
        private bool CanCreateSubcontractingProcurmentDocument(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE)
            {
                string status = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_Status", 0).Trim();
                // Status codes FI and CL block procurement document creation.
                if (status == "FI" || status == "CL")
                {
                    return false;
                }

                string itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_ItemCode", 0).Trim();
                if (String.IsNullOrEmpty(itemCode))
                {
                    return false;
                }

                string rev = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_Revision", 0).Trim();
                if (String.IsNullOrEmpty(rev))
                    return false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mode-only check shared by several entries; the order status and the clicked item are not
        /// looked at.
        /// </summary>
        private bool CanOpenSubcontractingProcurmentReport(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            switch (form.Mode)
            {
                case BoFormMode.fm_OK_MODE:
                case BoFormMode.fm_UPDATE_MODE:
                case BoFormMode.fm_VIEW_MODE:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Needs a mode other than add or find and a click on the OprRscGrd grid whose data-table
        /// row has a non-blank U_RscCode.
        /// </summary>
        private bool CanOpenQuantityTimeBookingReport(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_FIND_MODE) return false;

            if (eventInfo.ItemUID == "OprRscGrd" && eventInfo.OriginalEvent.Row >= 0)
            {
                Grid grid = null;
                // Any exception while reading the table, such as a row outside it, is swallowed
                // and the method falls through to false.
                try
                {
                    // Reads the data table at OriginalEvent.Row as given, without converting the
                    // grid row to a data-table row.
                    var dt = form.DataSources.DataTables.Item("OprRscGrdDT");
                    if (!string.IsNullOrWhiteSpace(dt.GetValue("U_RscCode", eventInfo.OriginalEvent.Row).Trim()))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Memory.ReleaseComObject(grid);
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the status from the passed document without loading one from the form; R, S or F
        /// enables the report in OK, update and view modes.
        /// </summary>
        private bool CanOpenActualTasksReport(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            switch (form.Mode)
            {
                case BoFormMode.fm_OK_MODE:
                case BoFormMode.fm_UPDATE_MODE:
                case BoFormMode.fm_VIEW_MODE:
                    {
                        if (
                            (udo as IManufacturingOrder).U_Status == ManufacturingOrderStatus.R
                            ||
                            (udo as IManufacturingOrder).U_Status == ManufacturingOrderStatus.S
                            ||
                            (udo as IManufacturingOrder).U_Status == ManufacturingOrderStatus.F
                            )
                        {
                            return true;
                        }
                        return false;
                    }

                default:
                    return false;
            }
        }

        /// <summary>
        /// Offered in every mode except find.
        /// </summary>
        private bool CanOpenOperationBindForm(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_FIND_MODE) return false;

            return true;
        }

        /// <summary>
        /// Checks the clicked Operation row and records it in QCTestRowNumbersOperations for this
        /// form; rowNumber stays 0 unless every check passes.
        /// </summary>
        private bool CanCreateQualityControlTestForOperation(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            int rowNumber = 0;
            try
            {
                if (eventInfo.ItemUID != "Operation")
                {
                    return false;
                }
                // The status code is first checked against CorrectStatusesForQCTest in the header
                // data source, before any document is loaded.
                string status = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_Status", 0).Trim();
                if (!CorrectStatusesForQCTest.Contains(status))
                {
                    return false;
                }
                if (form.Mode != BoFormMode.fm_OK_MODE)
                {
                    return false;
                }

                var manufacturingOrder = udo as IManufacturingOrder;
                if (udo == null)
                {
                    manufacturingOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
                    (manufacturingOrder as UIUDOBean).LoadFromForm(form);
                    udo = manufacturingOrder;
                }
                // Rejects the header value -1, row 0, and rows past the last operation, such as a
                // new empty row.
                if (eventInfo.Row > manufacturingOrder.RoutingOperations.Count ||
                    eventInfo.Row <= 0)
                {
                    return false;
                }

                manufacturingOrder.RoutingOperations.SetCurrentLine(eventInfo.Row - 1);
                // An operation line without an operation code cannot get a test.
                if (string.IsNullOrEmpty(manufacturingOrder.RoutingOperations.U_OprCode))
                {
                    return false;
                }
                // A second status check on the loaded document: only S, F, N, R or C pass.
                if (manufacturingOrder.U_Status != ManufacturingOrderStatus.S
                    && manufacturingOrder.U_Status != ManufacturingOrderStatus.F
                    && manufacturingOrder.U_Status != ManufacturingOrderStatus.N
                    && manufacturingOrder.U_Status != ManufacturingOrderStatus.R
                    && manufacturingOrder.U_Status != ManufacturingOrderStatus.C
                    ) return false;
                if (String.IsNullOrEmpty(manufacturingOrder.U_ItemCode))
                {
                    return false;
                };
                String rev = manufacturingOrder.U_Revision;
                if (String.IsNullOrEmpty(rev))
                    return false;
                // The row is kept one-based, exactly as clicked.
                rowNumber = eventInfo.Row;
                return true;
            }
            finally
            {
                // Runs on every return path, so the form's entry is always overwritten: a
                // successful click on row 3 stores 3, and a later failed check, such as a click on
                // the header, stores 0.
                var id = form.UniqueID;
                if (QCTestRowNumbersOperations.ContainsKey(id))
                {
                    QCTestRowNumbersOperations[id] = rowNumber;
                }
                else
                {
                    QCTestRowNumbersOperations.Add(id, rowNumber);
                }
            }
        }
        /// <summary>
        /// Blocked on the Operation matrix; needs OK mode, a status in CorrectStatusesForQCTest,
        /// and an item code and revision in the header data source.
        /// </summary>
        private bool CanCreateTransferComponents(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {

            if (eventInfo.ItemUID == "Operation")
            {
                return false;
            }
            if (form.Mode != BoFormMode.fm_OK_MODE)
            {
                return false;
            }
            var ds = form.DataSources;
            var details = ds.DBDataSources;
            var mornDataSource = details.Item("@DORBEFEN_OMOR");
            try
            {
                string status = mornDataSource.GetValue("U_Status", 0).Trim();
                if (!CorrectStatusesForQCTest.Contains(status)) return false;
                String itemCode = mornDataSource.GetValue("U_ItemCode", 0).Trim();
                if (String.IsNullOrEmpty(itemCode))
                    return false;

                String rev = mornDataSource.GetValue("U_Revision", 0).Trim();
                if (String.IsNullOrEmpty(rev))
                    return false;
                return true;
            }
            finally
            {
                // Releases the COM wrappers from the innermost data source outwards, whether the
                // checks passed or returned early.
                Memory.ReleaseComObject(mornDataSource);
                Memory.ReleaseComObject(details);
                Memory.ReleaseComObject(ds);
            }
        }
        /// <summary>
        /// Same checks as the transfer predicate, but blocked for both the Items and the Operation
        /// matrix.
        /// </summary>
        private bool CanCreateQualityControlTestForFinalGood(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            var columnUid = eventInfo.ItemUID;
            if (columnUid == "Items" || columnUid == "Operation")
            {
                return false;
            }
            if (form.Mode != BoFormMode.fm_OK_MODE)
            {
                return false;
            }
            var ds = form.DataSources;
            var details = ds.DBDataSources;
            var morDataSource = details.Item("@DORBEFEN_OMOR");
            try
            {
                string status = morDataSource.GetValue("U_Status", 0).Trim();
                if (!CorrectStatusesForQCTest.Contains(status))
                {
                    return false;
                }
                String itemCode =
                    morDataSource.GetValue("U_ItemCode", 0).Trim();
                if (String.IsNullOrEmpty(itemCode))
                {
                    return false;
                }
                String  rev = morDataSource.GetValue("U_Revision", 0).Trim();
                if (String.IsNullOrEmpty(rev))
                    return false;
                return true;
            }
            finally
            {
                Memory.ReleaseComObject(morDataSource);
                Memory.ReleaseComObject(details);
                Memory.ReleaseComObject(ds);
            }
        }

        /// <summary>
        /// Needs a click outside the Items and Operation matrices and a mode other than add or
        /// find; status is not checked.
        /// </summary>
        private bool CanOpenQualityControlTestForFinalGood(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            var columnUid = eventInfo.ItemUID;
            if (columnUid == "Items" || columnUid == "Operation")
            {
                return false;
            }
            if (form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Needs a click on the Operation matrix outside add and find modes.
        /// </summary>
        private bool CanOpenQualityControlTestForOperation(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
            {
                return false;
            }
            if (eventInfo.ItemUID != "Operation")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Needs a click on the Items matrix outside add and find modes.
        /// </summary>
        private bool CanOpenQualityControlTestForRawMaterial(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_FIND_MODE)
            {
                return false;
            }
            if (eventInfo.ItemUID != "Items")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks the clicked Items row and records it in QCTestRowNumbersRawMaterials for this
        /// form; rowNumber stays 0 unless all checks pass.
        /// </summary>
        private bool CanCreateQualityControlTestForRawMaterial(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            int rowNumber = 0;
            try
            {
                if (form.Mode != BoFormMode.fm_OK_MODE)
                {
                    return false;
                }
                if (eventInfo.ItemUID != "Items")
                {
                    return false;
                }

                var ds = form.DataSources;
                var details = ds.DBDataSources;
                var mornDataSource = details.Item("@DORBEFEN_OMOR");
                var itemDataSource = details.Item("@DORBEFEN_MOR3");
                try
                {
                    string status = mornDataSource.GetValue("U_Status", 0).Trim();
                    if (!CorrectStatusesForQCTest.Contains(status))
                    {
                        return false;
                    }
                    // Row 2 reads line index 1 of the line data source; Row 0 or -1 yields an
                    // empty code and so returns false.
                    String itemCode =
                        eventInfo.Row > 0 ?
                        itemDataSource.GetValue("U_ItemCode", eventInfo.Row - 1).Trim()
                        : ""
                        ;
                    if (String.IsNullOrEmpty(itemCode))
                    {
                        return false;
                    }
                }
                finally
                {
                	// Releases the line and header sources and their containers even when a check
                	// returned early.
                	Memory.ReleaseComObject(itemDataSource, mornDataSource, details, ds);
                }

				// Only reached once the item code check passed, so a stored row is always
				// one-based and positive.
				if (eventInfo.Row > 0)
                	rowNumber = eventInfo.Row;
                return true;
            }
            finally
            {
                // As in the operation variant, this runs on every return path, so a failed check
                // resets the form's entry to 0.
                var id = form.UniqueID;
                if (QCTestRowNumbersRawMaterials.ContainsKey(id))
                {
                    QCTestRowNumbersRawMaterials[id] = rowNumber;
                }
                else
                {
                    QCTestRowNumbersRawMaterials.Add(id, rowNumber);
                }
            }
        }



        /// <summary>
        /// Offered in OK mode when the order belongs to a tree of related orders: it has a parent,
        /// is not the first order of its extended relation tree, or has child orders.
        /// </summary>
        private bool CanReschduleTree(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != BoFormMode.fm_OK_MODE) return false;

            IManufacturingOrder udoManufacturingOrder = udo as IManufacturingOrder;
            if (udo == null)
            {
                udoManufacturingOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
                (udoManufacturingOrder as UIUDOBean).LoadFromForm(form);
                udo = udoManufacturingOrder;
            }

            // Seed for the out parameter; the result compared below is the method's return value.
            var firstMorDocEntry = -1;

            // True when U_ParentMorDocEntry is set, or when the first order found in the extended
            // relation tree (shared links included) is not this order.
            if (udoManufacturingOrder.U_ParentMorDocEntry > 0 || udoManufacturingOrder.DocEntry != (udoManufacturingOrder as API.Documents.ManufacturingOrder.ManufacturingOrder).GetFirstMorDocEntryInExtendedRelationsTree(udoManufacturingOrder.DocEntry, ref firstMorDocEntry, includeShared: true)) return true;

            // Otherwise the order is a root, and the entry depends on whether it has child orders.
            return Technology.ContainsChildMors(string.Empty, udoManufacturingOrder.DocEntry);
        }

        /// <summary>
        /// Offered outside add and find modes for status P, C, R or S.
        /// </summary>
        private bool CanMakeSemiProducts(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            switch (form.Mode)
            {
                case BoFormMode.fm_ADD_MODE:
                case BoFormMode.fm_FIND_MODE:
                    return false;
            }
            IManufacturingOrder udoManufacturingOrder = udo as IManufacturingOrder;
            if (udo == null)
            {
                udoManufacturingOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
                (udoManufacturingOrder as UIUDOBean).LoadFromForm(form);
                udo = udoManufacturingOrder;
            }
            switch (udoManufacturingOrder.U_Status)
            {
                case ManufacturingOrderStatus.P:
                case ManufacturingOrderStatus.C:
                case ManufacturingOrderStatus.R:
                case ManufacturingOrderStatus.S:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The Operation matrix ids use the zero-based line: Row 3 gives "_MOROPERReL2".
        /// </summary>
        private string GetOpeartionRelationMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return "_MOROPERReL" + (eventInfo.Row - 1);
        }

        private string GetPropertiesForOperationMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return "_MOOperProp" + (eventInfo.Row - 1);
        }

        /// <summary>
        /// Enabling predicate for entries that must always be offered, such as submenus.
        /// </summary>
        private bool AlwaysTrue(Form formType, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return true;
        }

        /// <summary>
        /// Operation recorded values need a click on the Operation matrix outside add and find
        /// modes.
        /// </summary>
        private bool IsOperationsRecoirdedValue(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_FIND_MODE) return false;
            if (eventInfo.ItemUID == "Operation")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Operation matrix entries are offered in every mode except view.
        /// </summary>
        private bool IsOperationsMatrix(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_VIEW_MODE) return false;
            if (eventInfo.ItemUID == "Operation")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Refreshing planned costs needs OK or update mode, status P, C, R or S, and Full
        /// authorization DORBEFEN_MORREFPC for the signed-in user.
        /// </summary>
        private bool IsRefreshPlannedCostsAvailable(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode != BoFormMode.fm_OK_MODE && form.Mode != BoFormMode.fm_UPDATE_MODE) return false;

            IManufacturingOrder udoManufacturingOrder = udo as IManufacturingOrder;
            if (udo == null)
            {
                udoManufacturingOrder = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.MfgOrd) as IManufacturingOrder;
                (udoManufacturingOrder as UIUDOBean).LoadFromForm(form);
                udo = udoManufacturingOrder;
            }
            switch (udoManufacturingOrder.U_Status)
            {
                case ManufacturingOrderStatus.P:
                case ManufacturingOrderStatus.C:
                case ManufacturingOrderStatus.R:
                case ManufacturingOrderStatus.S:
                    break;
                default:
                    return false;
            }
            return IsRefreshPlannedCostsEnabledForUser(ConnectionHolder.GetCompany("").UserSignature);
        }

        /// <summary>
        /// Any authorization type other than Full hides the refresh entry.
        /// </summary>
        private bool IsRefreshPlannedCostsEnabledForUser(int userId)
        {
            return AuthorizationUtils.GetAuthorizationType(string.Empty, userId, "DORBEFEN_MORREFPC") == AuthorizationType.Full;
        }

        /// <summary>
        /// True for every mode except find and add.
        /// </summary>
        private bool IsFormAlreadyAdded(Form formType, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (formType.Mode != BoFormMode.fm_FIND_MODE && formType.Mode != BoFormMode.fm_ADD_MODE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Add and delete ids for the Operation matrix use the zero-based line: Row 4 gives
        /// "_MOOperAdd3" or "_MOOperDel3".
        /// </summary>
        private string GetOperationsMatrixAddMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return "_MOOperAdd" + (eventInfo.Row - 1);
        }

        private string GetOperationsMatrixDelMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return "_MOOperDel" + (eventInfo.Row - 1);
        }

        /// <summary>
        /// Resource grid entries are offered in every mode except view when the click is on
        /// OprRscGrd.
        /// </summary>
        private bool IsRoutingOperationResourceGrid(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_VIEW_MODE) return false;
            if (eventInfo.ItemUID == "OprRscGrd")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Report variant for the same grid, hidden in add and find modes instead of view.
        /// </summary>
        private bool IsRoutingOperationResourceGridReport(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_FIND_MODE) return false;
            if (eventInfo.ItemUID == "OprRscGrd")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Grid ids keep the row as clicked: Row 4 gives "_MOResProp4". The builders below follow
        /// the same pattern with their own prefixes.
        /// </summary>
        private string GetPropertiesForResourceMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return "_MOResProp" + eventInfo.Row;
        }

        private string GetRecorderValuesOperation(Form form, PContextMenuInfo eventInfo)
        {
            return "_RecOperV" + eventInfo.Row;
        }

        private string GetRecorderValuesOperationBindings(Form form, PContextMenuInfo eventInfo)
        {
            return "_RecOperBindingV" + eventInfo.Row;
        }

        private string GetRecorderValuesResource(Form form, PContextMenuInfo eventInfo)
        {
            return "_RecRscV" + eventInfo.Row;
        }
        private string GetRoutingOperationResourceGridAddMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return "_MOResAdd" + eventInfo.Row;
        }

        private string GetRoutingOperationResourceGridDelMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return "_MOResDel" + eventInfo.Row;
        }

        /// <summary>
        /// Resource properties grid entries need the ResPrpGrd item outside view mode.
        /// </summary>
        private bool IsResourcePropertiesGrid(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_VIEW_MODE) return false;
            if (eventInfo.ItemUID == "ResPrpGrd")
            {
                return true;
            }
            return false;
        }

        private string GetResourcePropertiesGridAddMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return "_MOResPrpAdd" + eventInfo.Row;
        }

        private string GetResourcePropertiesGridDelMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return "_MOResPrpDel" + eventInfo.Row;
        }

        /// <summary>
        /// Operation properties grid entries need the OperPrpGrd item outside view mode.
        /// </summary>
        private bool IsOperationPropertiesGrid(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_VIEW_MODE) return false;
            if (eventInfo.ItemUID == "OperPrpGrd")
            {
                return true;
            }
            return false;
        }

        private string GetOperationPropertiesGridAddMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return "_MOOperPrpAdd" + eventInfo.Row;
        }

        /// <summary>
        /// The row is appended to the entry's own title constant, e.g. row 5 gives
        /// PickOrderSelectedForOperation followed by "5".
        /// </summary>
        private string GetIssueOperationGridMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return PickOrderSelectedForOperation + eventInfo.Row;
        }

        private string GetReceiptTOperationGridMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return PickReceiptSelectedForOperation + eventInfo.Row;
        }
        private string GetOperationPropertiesGridDelMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return "_MOOperPrpDel" + eventInfo.Row;
        }

        /// <summary>
        /// Needs the manufacturing order form type, a mode other than find or view, a header item
        /// code, a status in MorStatusThatAllowsScheduling, and the entry not yet present in the
        /// form's menu.
        /// </summary>
        private bool IsRecalcOperationTimesMenuItemEnable(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.FormTypeEx == "DORBEFEN_ManufacOrd" &&
                form.Mode != BoFormMode.fm_FIND_MODE && form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                var morUdo = udo as IManufacturingOrder;
                if (udo == null)
                {
                    morUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
                    (morUdo as UIUDOBean).LoadFromForm(form);
                    udo = morUdo;
                }
                var itemCode = morUdo.U_ItemCode;
                var morStatus = morUdo.U_Status;
                // The Menu.Exists check keeps the entry from being added a second time while it is
                // already in the form's menu.
                return	!string.IsNullOrEmpty(itemCode) &&
                    MorStatusThatAllowsScheduling.Contains(morStatus) &&
                    !form.Menu.Exists(RecalcOperationTimes);
            }
			return false;
	    }

        /// <summary>
        /// Header click (Row -1) in OK mode.
        /// </summary>
        private bool IsATPMenuItemEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return (eventInfo.Row == -1 && form.Mode == BoFormMode.fm_OK_MODE);
        }

        /// <summary>
        /// Returns the same id for every form and row.
        /// </summary>
        private string GetExplodeMenuUID(Form form, PContextMenuInfo eventInfo)
        {
            return ExplodePhantomItem;
        }

        /// <summary>
        /// One id per form: MaterialsShortage followed by the form UID.
        /// </summary>
        private string GetMaterialsShortageMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return MaterialsShortage + eventInfo.FormUID;
        }

        /// <summary>
        /// Offered only for a header click; the decision is made from the database status of the
        /// order shown in the docEntry field.
        /// </summary>
        private bool IsMaterialsShortageMenuItemEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.Row == -1)
            {

                var item = (EditText)form.Items.Item("docEntry").Specific;
                string orderNumber = item.Value;
                return CheckValidStatusForMaterialsShortage(orderNumber, form.Mode);
            }
            return false;
        }

        /// <summary>
        /// Header-click receipt check: passes the docEntry and item 11 values on with headerReceipt
        /// set, which brings in the batch rule of CheckValidStatus.
        /// </summary>
        private bool IsInventoryItemEnabledReceiptHeader(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.Row == -1)
            {
                var item1 = (EditText)form.Items.Item("docEntry").Specific;
                String docEntryValueHeader = item1.Value;
                var item = (EditText)form.Items.Item("11").Specific;
                String itemCodeValueHeader = item.Value;

                return CheckValidStatus(itemCodeValueHeader, docEntryValueHeader, form.Mode, headerReceipt: true);
            }
            return false;
        }

        /// <summary>
        /// Header-click variant without the batch rule: status RL or ST in OK mode is enough.
        /// </summary>
        private bool IsInventoryItemEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.Row == -1)
            {
                var item1 = (EditText)form.Items.Item("docEntry").Specific;
                String docEntryValueHeader = item1.Value;
                var item = (EditText)form.Items.Item("11").Specific;
                String itemCodeValueHeader = item.Value;

                return CheckValidStatus(itemCodeValueHeader, docEntryValueHeader, form.Mode);
            }
            return false;
        }

        /// <summary>
        /// Offered for a Documents matrix row outside view mode when the line found through its
        /// noCol value may still be adjusted.
        /// </summary>
        private bool IsDocumentAdjustmentMenuItemEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.ItemUID.Equals("Documents") && form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                var matrix = form.Items.Item("Documents").Specific as Matrix;
                var rowNumber = eventInfo.Row;
                if (!int.TryParse(Convert.ToString(matrix.GetCellSpecific("noCol", rowNumber).Value), out rowNumber))
                {
                    return false;
                }
                // Passes the zero-based index, which IsDocumentValidForAdjustment turns back into
                // the one-based line number.
                if (IsDocumentValidForAdjustment(form, udo, rowNumber - 1))
                {
                    // Stores the click in the shared RightClickMenuInfo instance, so its values
                    // remain available after this check returns.
                    var rightClickMenuInfo = RightClickMenuInfo.Instance;
                    rightClickMenuInfo.ColumnId = eventInfo.ColUID;
                    rightClickMenuInfo.EventType = eventInfo.EventType;
                    rightClickMenuInfo.FormUid = eventInfo.FormUID;
                    rightClickMenuInfo.ItemUid = eventInfo.ItemUID;
                    rightClickMenuInfo.Row = eventInfo.Row;
                    return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// A line can be adjusted when it is a real document, its operation type is not one of the
        /// three listed, it is neither based on nor itself an adjustment, and no linked document
        /// already adjusts it.
        /// </summary>
        private bool IsDocumentValidForAdjustment(Form form, IUDOBean udo, int rowNumber)
        {
            bool result = false;
            if (rowNumber < 0)
                return result;
            // Adds one to get back the one-based line number.
            var manufacturingrecord = ManufacturingOrderForm
                .GetDocumentsLine(form, rowNumber + 1);
            // DocEntry 0 means there is no document behind the line.
            if (manufacturingrecord.DocEntry == 0)
                return result;
            // Loads every document linked to this one so that an existing adjustment can be
            // detected.
            var collection = ManufacturingOrderTools.DocumentsTools
                .GetLinkedDocumentsCollection(string.Empty, manufacturingrecord.DocEntry);

            // The adjustment check matches entry, line and type together; a linked document that
            // adjusts another line of the same entry does not block this line.
            if (manufacturingrecord.OperationType != "999000002" &&
                manufacturingrecord.OperationType != "999000003" &&
                manufacturingrecord.OperationType != "30" &&
                manufacturingrecord.BaseOperationEntry == 0 &&
                manufacturingrecord.AdjustOperationEntry == 0 &&
                !collection.Any(
                    p =>
                        p.AdjustOperationEntry == manufacturingrecord.OperationEntry &&
                        p.AdjustOperationLine == manufacturingrecord.OperationLine &&
                        p.AdjustOperationType == manufacturingrecord.OperationType))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Whole-order time recording needs OK or update mode, status R or S, and a click that is
        /// not on any item (empty ItemUID).
        /// </summary>
        private bool IsTimeRecordingForDocumentEnable(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_FIND_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                return false;
            }

            var manufacturingOrder = (IManufacturingOrder)udo;
            if (udo == null)
            {
                manufacturingOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
                (manufacturingOrder as UIUDOBean).LoadFromForm(form);
                udo = manufacturingOrder;
            }

            if (manufacturingOrder.U_Status != ManufacturingOrderStatus.R &&
                manufacturingOrder.U_Status != ManufacturingOrderStatus.S)
            {
                return false;
            }

            if (eventInfo.ItemUID == string.Empty) return true;

            return false;
        }


        /// <summary>
        /// Operation time recording depends only on the mode and a click on the Operation matrix.
        /// </summary>
        private bool IsTimeRecordingForOperationEnable(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_FIND_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                return false;
            }

            if (eventInfo.ItemUID == "Operation")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resource time recording needs status R or S and a click on an OprRscGrd line whose
        /// resource is active and of issue type Work.
        /// </summary>
        private bool IsTimeRecordingForResourceEnable(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_FIND_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                return false;
            }

            var manufacturingOrder = (IManufacturingOrder)udo;
            if (udo == null)
            {
                manufacturingOrder = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
                (manufacturingOrder as UIUDOBean).LoadFromForm(form);
                udo = manufacturingOrder;
            }

            if (manufacturingOrder.U_Status != ManufacturingOrderStatus.R &&
                manufacturingOrder.U_Status != ManufacturingOrderStatus.S)
            {
                return false;
            }

            if (eventInfo.ItemUID == "OprRscGrd")
            {
                try
                {
                    Grid grd = (Grid)form.Items.Item(eventInfo.ItemUID).Specific;
                    DataTable dt = grd.DataTable;

                    // Maps the clicked grid row to its data-table row, which need not be the same
                    // index.
                    int rowIndex = grd.GetDataTableRowIndex(eventInfo.Row);

                    // The resource is matched to the grid line through U_LineNum; when no resource
                    // matches, the entry is hidden.
                    var U_LineNUm = dt.GetValue("U_LineNum", rowIndex);
                    var rstRes = manufacturingOrder.RoutingOperationResources
                        .FirstOrDefault(p => p.U_LineNum == U_LineNUm);

                    if (rstRes == null)
                    {
                        return false;
                    }

                    if (rstRes.U_Active == YesNoType.No)
                    {
                        return false;
                    }

                    // Any exception in this block, such as a click outside the grid rows, also
                    // hides the entry.
                    return rstRes.U_IssueType == IssueType.Work;
                }
                catch { return false; }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs before the menu opens, only for the manufacturing order form type. The form stays
        /// frozen while the manager and the matrix helpers change its menu, and is unfrozen even if
        /// a step throws.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ManufacOrd")
                {
                    // Kept in a field that CheckDocumentType also reads.
                    form = eventInfo.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Keeps the clicked row in a field of the instance.
                        RowNr = eventInfo.Row;
                        // Lets the manager run its before-click step, which involves the enabling
                        // predicates registered in the constructor.
                        _contextMenuManager.BeforeRightClickEx(form, eventInfo);

                        if (form.TypeEx.Equals("DORBEFEN_ManufacOrd"))
                        {
                            // Line matrices that also get the shared matrix context menu entries.
                            var listLines = new List<string>
                                        {
                                            "CoProducts",
                                            "Items",
                                            "Scraps",
                                            "Phantoms",
                                            "SalesOrd"
                                        };
                            if (form.TypeEx == "DORBEFEN_ManufacOrd" &&
                                listLines.Contains(eventInfo.ItemUID) &&
                                form.Mode != BoFormMode.fm_VIEW_MODE)
                            {
                                // The matrix collection is initialized lazily, on the first click
                                // that needs it.
                                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized) MatrixContextMenuManager.InitializeMatrixCollection();
                                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                            }

                            // For column col_3 the text of application menu 5377 is replaced with
                            // the translated DORBEFEN_ListOfRevisions message.
                            if (eventInfo.ColUID == "col_3")
                            {
                                var defMessage = Translation.GetTranslatedMessage("DORBEFEN_ListOfRevisions");
                                ConnectionHolder.Application.Menus.Item("5377").String = defMessage;
                            }

                            var item = (EditText)form.Items.Item("docEntry").Specific;
                            string stringValue = item.Value;
                            // Adds the data duplication entries through the same creation manager
                            // before the menu is finalized.
                            FormDataDuplicator.InitializeEx(form, _contextMenuManager.CreationManager);

                            // Finishing step, called after every entry above has been added.
                            _contextMenuManager.FinalInitializeMenu(form);
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Materials shortage needs OK mode and database status SC, RL, ST, NF or FI.
        /// </summary>
        private bool CheckValidStatusForMaterialsShortage(string orderNumber, BoFormMode boFormMode)
        {
            if (boFormMode != BoFormMode.fm_OK_MODE)
            {
                return false;
            }
            // The mode check comes first, so the doc entry text is only converted in OK mode; an
            // order with no row in the table yields an empty status and so false.
            var morStatus = GetMorStatusFromDB(Convert.ToInt32(orderNumber));


            if (morStatus == "SC" || morStatus == "RL" || morStatus == "ST" || morStatus == "NF" || morStatus == "FI")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs after the menu is shown, only for the manufacturing order form type.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx != "DORBEFEN_ManufacOrd") return;
                form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
                // Clears the batch flag so that the next right click reads the item's batch
                // settings again.
                batchAtStart = null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes the AvailableToPromise entry from the submenus of application menu 1280 when it
        /// is present.
        /// </summary>
        void RemoveContextMenuForAvailableToPromise()
        {
            var systemMenu = GetApplication().Menus.Item("1280");

            foreach (MenuItem submMe in systemMenu.SubMenus)
            {
                if (submMe.UID.Equals(AvailableToPromise))
                    systemMenu.SubMenus.RemoveEx(AvailableToPromise);
            }
        }

		/// <summary>
		/// Offered for a line of Items, CoProducts or Scraps, outside add, find, view, print and
		/// archive modes, when both the header and the line have an item code and a revision.
		/// </summary>
		private bool IsSubstituteEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
		{
			if (form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_FIND_MODE || form.Mode == BoFormMode.fm_VIEW_MODE || form.Mode == BoFormMode.fm_PRINT_MODE || form.Mode == BoFormMode.fm_ARCHIVE_MODE)
				return false;

			var allowedMatrixList = new List<string>() { "Items", "CoProducts", "Scraps" };
			if (!allowedMatrixList.Contains(eventInfo.ItemUID))
			{
				return false;
			}

			// Always loads a fresh document from the form; the document passed by ref is neither
			// read nor replaced here.
			var morUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.MfgOrd) as IManufacturingOrder;
			(morUdo as UIUDOBean).LoadFromForm(form);
			var itemCode = morUdo.U_ItemCode;
			var rev = morUdo.U_Revision;
			if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(rev))
			{
				return false;
			}

			// Converts to a zero-based line; each case then rejects negative rows and rows past
			// the line count.
			int row = eventInfo.Row - 1;
			string itemCodeFromMOR = "";
			string revisionFromMOR = "";

			switch (eventInfo.ItemUID)
			{
				case "Items":
					{
						if (row < 0 || row >= morUdo.Items.Count) return false;
						morUdo.Items.SetCurrentLine(row);

						itemCodeFromMOR = morUdo.Items.U_ItemCode;
						revisionFromMOR = morUdo.Items.U_Revision;
						break;
					}
				case "CoProducts":
					{
						if (row < 0 || row >= morUdo.Coproducts.Count) return false;

						morUdo.Coproducts.SetCurrentLine(row);
						itemCodeFromMOR = morUdo.Coproducts.U_ItemCode;
						revisionFromMOR = morUdo.Coproducts.U_Revision;
						break;
					}
				case "Scraps":
					{
						if (row < 0 || row >= morUdo.Scraps.Count) return false;

						morUdo.Scraps.SetCurrentLine(row);
						itemCodeFromMOR = morUdo.Scraps.U_ItemCode;
						revisionFromMOR = morUdo.Scraps.U_Revision;
						break;
					}
				default:
					break;

			}

			// The clicked line must have both an item code and a revision.
			if (String.IsNullOrEmpty(itemCodeFromMOR) || String.IsNullOrEmpty(revisionFromMOR)) return false;

			string streamId = form.UniqueID;

			// Stores the matrix id and the zero-based line, unlike the quality control
			// dictionaries, which store the one-based row.
			var tuple = Tuple.Create(eventInfo.ItemUID, row);
			// Only a passing check writes here; a false result leaves any earlier entry for the
			// form unchanged.
			if (SubstitutesRowNumbers.ContainsKey(streamId))
			{
				SubstitutesRowNumbers[streamId] = tuple;
			}
			else
			{
				SubstitutesRowNumbers.Add(streamId, tuple);
			}
			return true;
		}

        /// <summary>
        /// Adds entries under application menu 1280: the adjustment entry for the matrix case,
        /// otherwise the five inventory entries, each with its translated title.
        /// </summary>
        private void CreateContextMenu(bool isMatrix)
        {
            try
           {
                SAPbouiCOM.MenuItem SUB1;

                Menus oMenus;
                MenuCreationParams oCreationPackage;


                // One creation object is reused for every entry; its fields are set again before
                // each AddEx.
                oCreationPackage = (MenuCreationParams)GetApplication().CreateObject(BoCreatableObjectType.cot_MenuCreationParams);

                SUB1 = GetApplication().Menus.Item("1280");
                oMenus = SUB1.SubMenus;

                if (isMatrix == true)
                {
                    oCreationPackage.Type = BoMenuType.mt_STRING;
                    oCreationPackage.UniqueID = InventoryAdjustment;
                    oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_MOR_Documents_Adjustment");
                    oCreationPackage.Enabled = true;
                    // Each position is worked out from the submenu count at that moment plus an
                    // offset.
                    oCreationPackage.Position = SUB1.SubMenus.Count + 1;
                    oMenus.AddEx(oCreationPackage);
                }
                else
                {
                    oCreationPackage.Type = BoMenuType.mt_STRING;
                    oCreationPackage.UniqueID = InventoryGenExit;
                    oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_MOR_CONTEXT_MENU_IIFP_ITEM");
                    oCreationPackage.Enabled = true;
                    oCreationPackage.Position = SUB1.SubMenus.Count + 1;
                    oMenus.AddEx(oCreationPackage);

                    oCreationPackage.Type = BoMenuType.mt_STRING;
                    oCreationPackage.UniqueID = InventoryGenEntry;
                    oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_MOR_CONTEXT_MENU_RFP_ITEM");
                    oCreationPackage.Enabled = true;
                    oCreationPackage.Position = SUB1.SubMenus.Count + 2;
                    oMenus.AddEx(oCreationPackage);


                    oCreationPackage.Type = BoMenuType.mt_STRING;
                    oCreationPackage.UniqueID = InventoryGenEntryC;
                    oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_MOR_Documents_Coproduct");
                    oCreationPackage.Enabled = true;
                    oCreationPackage.Position = SUB1.SubMenus.Count + 3;
                    oMenus.AddEx(oCreationPackage);

                    oCreationPackage.Type = BoMenuType.mt_STRING;
                    oCreationPackage.UniqueID = InventoryGenEntryS;
                    oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_MOR_Documents_Scrap");
                    oCreationPackage.Enabled = true;
                    oCreationPackage.Position = SUB1.SubMenus.Count + 4;
                    oMenus.AddEx(oCreationPackage);

                    oCreationPackage.Type = BoMenuType.mt_STRING;
                    oCreationPackage.UniqueID = InventoryGenEntryAll;
                    oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_MOR_Documents_All");
                    oCreationPackage.Enabled = true;
                    oCreationPackage.Position = SUB1.SubMenus.Count + 5;
                    oMenus.AddEx(oCreationPackage);
                }
            }
            catch (Exception er)
            {
                throw er;
            }
        }

        /// <summary>
        /// Removes the entries CreateContextMenu adds for the same isMatrix value, matching each
        /// submenu by UID.
        /// </summary>
        private void RemoveContextMenu(bool isMatrix)
        {
            var systemMenu = GetApplication().Menus.Item("1280");
            foreach (MenuItem submMe in systemMenu.SubMenus)
            {
                if (isMatrix && submMe.UID.Equals(InventoryAdjustment))
                    systemMenu.SubMenus.RemoveEx(InventoryAdjustment);

                if (isMatrix == false)
                {
                    if (submMe.UID.Equals(InventoryGenExit))
                        systemMenu.SubMenus.RemoveEx(InventoryGenExit);
                    if (submMe.UID.Equals(InventoryGenEntry))
                        systemMenu.SubMenus.RemoveEx(InventoryGenEntry);
                    if (submMe.UID.Equals(InventoryGenEntryS))
                        systemMenu.SubMenus.RemoveEx(InventoryGenEntryS);
                    if (submMe.UID.Equals(InventoryGenEntryC))
                        systemMenu.SubMenus.RemoveEx(InventoryGenEntryC);
                    if (submMe.UID.Equals(InventoryGenEntryAll))
                        systemMenu.SubMenus.RemoveEx(InventoryGenEntryAll);
                }
            }
        }

        /// <summary>
        /// OK mode only; status comes from the database. Without headerReceipt, RL or ST enables
        /// the entry. With it, RL is refused when batchAtStart holds: status RL with U_BatchCreate
        /// "Y" and U_GenBatchPoint "T" gives false, while ST still gives true.
        /// </summary>
        private bool CheckValidStatus(string itemCode, string manufacturingOrderDocEntryValue, BoFormMode manufacturingOrderFormMode, bool headerReceipt = false)
        {
            if (manufacturingOrderFormMode != BoFormMode.fm_OK_MODE)
            {
                return false;
            }
            // The doc entry text is converted to an integer to look up the status.
            string manufacturingOrderStatus = GetMorStatusFromDB(Convert.ToInt32(manufacturingOrderDocEntryValue));
            if (headerReceipt)
            {
                // The batch settings are queried once and cached until OnRightClickAfter clears
                // batchAtStart, so several header entries in one right click share one query.
                if (batchAtStart == null)
                {
                    var batchGenerationSettings = SystemQueries.GetBatchGenerationSettingsForItem(string.Empty, itemCode);
                    // True only when both settings match; any other pair, including missing
                    // values, gives false.
                    batchAtStart = batchGenerationSettings.Fields.Item("U_BatchCreate").Value == "Y" &&
                                   batchGenerationSettings.Fields.Item("U_GenBatchPoint").Value == "T";
                }

                switch (manufacturingOrderStatus)
                {
                    // The guarded RL case must come before the plain RL case, or RL would always
                    // return true.
                    case "RL" when batchAtStart == true:
                        return false;
                    case "RL":
                    case "ST":
                        return true;
                    default:
                        return false;
                }
            }

            return manufacturingOrderStatus == "RL" || manufacturingOrderStatus == "ST";
        }

        /// <summary>
        /// True in OK, update and view modes, false otherwise.
        /// </summary>
        private bool IsActivityReportEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            switch (form.Mode)
            {
                case BoFormMode.fm_OK_MODE:
                case BoFormMode.fm_UPDATE_MODE:
                case BoFormMode.fm_VIEW_MODE:
                    {
                        return true;
                    }
                default:
                    {
                        break;
                    }
            }
            return false;
        }

        /// <summary>
        /// Same mode rule as IsActivityReportEnabled: OK, update and view.
        /// </summary>
        private bool CanAddActivity(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            switch (form.Mode)
            {
                case BoFormMode.fm_OK_MODE:
                case BoFormMode.fm_UPDATE_MODE:
                case BoFormMode.fm_VIEW_MODE:
                    {
                        return true;
                    }
                default:
                    {
                        break;
                    }
            }
            return false;
        }

        /// <summary>
        /// Reads U_Status of the order with the given DocEntry, or an empty string when no row
        /// matches.
        /// </summary>
        private string GetMorStatusFromDB(int docEntry)
        {
            var qry = new QueryManager();
            qry.SimpleTableName = "@DORBEFEN_OMOR";
            qry.SetSimpleResultFields(new[] { "U_Status" });
            qry.SetSimpleWhereFields(new[] { "DocEntry" });
            // The recordset is disposed when the block ends, including on the early return.
            using (CTRecordset rst = qry.ExecuteSimpleParameters(string.Empty, docEntry))
            {
                if (rst.RecordCount == 0)
                {
                    return String.Empty;
                }
                return rst.Fields.Item(0).Value;
            }
        }

        /// <summary>
        /// True for a Documents matrix row whose base entry and adjust entry cells are both "0" or
        /// empty; rows below 1 or past the row count give false.
        /// </summary>
        private bool CheckDocumentType(int rowNumber)
        {
            if (rowNumber <= 0) return false;
            bool result = false;
            // Uses the form stored by the last right-click handler, so it needs a prior right
            // click on this instance.
            var matrix = form.Items.Item("Documents").Specific as Matrix;
            if (rowNumber <= matrix.RowCount)
            {
                var baseEntry = matrix.Columns.Item("baseEnCol").Cells;
                var adjEntry = matrix.Columns.Item("adjEnCol").Cells;
                var OperationType = matrix.Columns.Item("oprTpCol").Cells;
                String baseOpr = baseEntry.Item(rowNumber).Specific.Value;
                String adjOpr = adjEntry.Item(rowNumber).Specific.Value;
                string operationType = OperationType.Item(rowNumber).Specific.Value;

                // Both cells must be empty or "0"; a set value in either one leaves the result
                // false.
                if (baseOpr.Equals("0") || String.IsNullOrEmpty(baseOpr))
                    if (adjOpr.Equals("0") || String.IsNullOrEmpty(adjOpr))
                        result = true;
            }
            return result;
        }
    }
}
