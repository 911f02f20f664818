/*
 * Reacts to choose-from-list events on the maintenance order form before any list opens. One
 * override switches on the list's UID. Most cases load the order from the form, find the line the
 * event came from and do one of two things. Some open a custom data selector with a query, title
 * and column captions and cancel the standard list. Others narrow the standard list with
 * conditions and let it open. Every COM object fetched along the way is released in a finally
 * block, and the event's form and list event objects are released when the method exits.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Extensions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    /// <summary>
    /// Handles events only for forms of type DORBEFEN_MainOrd; each case below reacts to one
    /// choose-from-list on the maintenance order form before its list opens.
    /// </summary>
    [EnableEvent("DORBEFEN_MainOrd")]
    class MaintenanceOrderEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Doubles every single quote so a value can sit inside a quoted SQL literal in the queries
        /// filled by string.Format below, for example A'B becomes A''B. A null value comes back as
        /// null rather than throwing.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Runs before the standard choose-from-list opens. Calling SetBubbleEvent(false) stops
        /// that list, either because a data selector replaces it or because there is nothing to
        /// pick. Cases that only set conditions keep bubbling, so the standard list opens filtered.
        /// UIDs the switch does not name pass through untouched.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // These two COM objects are released in the outermost finally, so every early return
            // and break below still frees them.
            var oForm = itemEvent.CurrentForm;
            var oCFLEvento = itemEvent.CFL_Event;
            // The try wraps the whole switch so the release in the outer finally also runs when a
            // case throws or returns early.
            try
            {
                // Each case is keyed by the choose-from-list UID defined on the form, so a new
                // list on the form needs its own case here or it keeps its default behaviour.
                switch (oCFLEvento.ChooseFromListUID)
                {
                    // Revision code pickers for material and tool lines, both the order's own
                    // lines and the route lines. They list the active revision codes of the line's
                    // item in a data selector.
                    case "CFL_MaterialsRevCodes":
                    case "CFL_ToolsRevCodes":
                    case "CFL_RouteMaterialsRevCodes":
                    case "CFL_RouteToolsRevCodes":
                        {
                            // Records which list and which zero-based matrix row opened the
                            // selector. These values are kept outside this method after it
                            // returns. For example, event row 3 is stored as 2.
                            DataSelectorType = oCFLEvento.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;

                            // The order is rebuilt from the form's current values, which can be
                            // unsaved, so the line read below reflects what the user has typed.
                            IMaintenanceOrder UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);

                            (UDO as UIUDOBean).LoadFromForm(oForm);
                            // The dynamic type lets one variable hold any of the four line
                            // collections and read U_ItemCode from whichever one was picked. Each
                            // of the four outer UIDs sets it, so it is not null when read.
                            dynamic codeBean = null;
                            switch (DataSelectorType)
                            {
                                case "CFL_MaterialsRevCodes":
                                    UDO.Materials.SetCurrentLine(DataSelectorRowNo);
                                    codeBean = UDO.Materials;
                                    break;
                                case "CFL_ToolsRevCodes":
                                    UDO.Tools.SetCurrentLine(DataSelectorRowNo);
                                    codeBean = UDO.Tools;
                                    break;
                                case "CFL_RouteMaterialsRevCodes":
                                    // Route lines are passed the one-based form row
                                    // (DataSelectorRowNo + 1). The helper maps it to the matching
                                    // route material line, so form rows and these lines need not
                                    // line up one to one.
                                    UDO.RouteMaterials.SetCurrentLine(MaintenanceOrderUITools.GetRouteMaterialsUdoRowNum(oForm, DataSelectorRowNo + 1));
                                    codeBean = UDO.RouteMaterials;
                                    break;
                                case "CFL_RouteToolsRevCodes":
                                    UDO.RouteTools.SetCurrentLine(MaintenanceOrderUITools.GetRouteToolsUdoRowNum(oForm, DataSelectorRowNo + 1));
                                    codeBean = UDO.RouteTools;
                                    break;
                            }
                            // Read after SetCurrentLine, so it is the item code of the line the
                            // user clicked.
                            string itemCode = codeBean.U_ItemCode;

                            // With no item on the line there is nothing to list revisions for, so
                            // the standard list is cancelled and no selector opens.
                            if (string.IsNullOrEmpty(itemCode))
                            {
                                SetBubbleEvent(false);
                                return;
                            }
                            // The finally cancels the standard list whether or not loading the
                            // selector succeeds, so the user never gets both.
                            try
                            {
                                // The data selector takes its settings from these static
                                // properties, so they must all be set before Dispatch loads it.
                                DataSelectorForm.FormUid = FormUID;
                                // Lists only rows with status ACT whose parent item is this line's
                                // item. The literal prefix is N on HANA and n otherwise, and
                                // quotes in the item code are doubled. For item O'Ring on HANA the
                                // filter ends `"U_ParentItemCode" = N'O''Ring'`.
                                DataSelectorForm.DataTable =
                                    $@"SELECT ""U_Code"", ""U_Description"", ""U_ValidFrom"", ""U_ValidTo"", ""U_Default"", ""U_IsCostingDefault"", ""U_IsMrpDefault"" FROM ""@DORBEFEN_IDT1"" WHERE ""U_Status"" = {(ConnectionHolder.DbType == DatabaseType.HANADB ? "N" : "n")}'ACT' AND ""U_ParentItemCode"" = {(ConnectionHolder.DbType == DatabaseType.HANADB ? "N" : "n")}'{itemCode.Replace("'", "''")}'";
                                // The item code is passed into the translated title so the user
                                // sees which item the revisions belong to.
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelectorTitle", itemCode);
                                // There is one caption per selected column, in the same order as
                                // the SELECT list: seven in all.
                                DataSelectorForm.GridCaptions = new string[] {
                                    Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_CodeColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_DescriptionColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_ValidFrom"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_ValidTo"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_Default"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_CostingDefault"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaterialList_DataSelector_MrpDefault")
                                };
                                // Opens the selector only after every property above has been set.
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            finally
                            {
                                // Cancels the standard choose-from-list, including when loading
                                // the selector throws.
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                    case "CFL_MatListMICode":
                    case "CFL_RouteMaterialsMICodes":
                    case "CFL_ToolMICode":
                    case "CFL_RouteToolsMICodes":
                        {
                            // Maintainable item pickers for material and tool lines, both the
                            // order's own lines and the route lines. No line data is read here.
                            // Only the list UID and zero-based row are recorded.
                            DataSelectorType = oCFLEvento.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;

                            // Starts empty so the check below can tell whether any branch supplied
                            // a query.
                            var query = "";
                            // Both pairs of UIDs currently resolve to the same maintainable item
                            // query.
                            switch (DataSelectorType)
                            {
                                case "CFL_MatListMICode":
                                case "CFL_RouteMaterialsMICodes":
                                    query = MaintainableItemQueries.GetPartOrToolOrMeterMICodes;
                                    break;
                                case "CFL_ToolMICode":
                                case "CFL_RouteToolsMICodes":
                                    query = MaintainableItemQueries.GetPartOrToolOrMeterMICodes;
                                    break;
                            }
                            // If no query was chosen, the standard list is still cancelled but no
                            // selector opens.
                            if (string.IsNullOrEmpty(query))
                            {
                                SetBubbleEvent(false);
                                return;
                            }
                            try
                            {
                                DataSelectorForm.FormUid = FormUID;
                                // This query is used as is, with no parameters, so the selector
                                // shows every row it returns.
                                DataSelectorForm.DataTable = query;
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelectorTitle");
                                // There are thirteen captions, which must match the query's column
                                // order. The Type and Status captions each appear twice, for two
                                // adjacent columns.
                                DataSelectorForm.GridCaptions = new string[] { 
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_CodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_NameColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_TypeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_StatusColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ResourceCodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ItemCodeColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ItemNameColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_EquipmentCardColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_SerialNumberColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_FixedAssetNoColumn"),
                                Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_ItemType")
                            };
                                // There is one flag per caption. Columns three and five are
                                // hidden, so of each repeated Type and Status pair only the second
                                // column shows. Keep this array the same length as the captions
                                // when either changes.
                                DataSelectorForm.GridVisibles = new bool[] { true, true, false, true, false, true, true, true, true, true, true, true, true };
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                    // Meter type picker on a checklist line. The standard list is narrowed to the
                    // types linked to that line's maintainable item code.
                    case "CFL_EMTypes":
                        {
                            // The order is loaded from the form so the checklist line's current MI
                            // code can be read.
                            IMaintenanceOrder UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);

                            (UDO as UIUDOBean).LoadFromForm(oForm);
                            // This passes the one-based event row straight to the helper, which
                            // gives the same value as DataSelectorRowNo + 1 in the other checklist
                            // cases.
                            UDO.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(oForm, itemEvent.Row));

                            // The list collection and the list are both COM objects and are
                            // released in the finally below, with the list first.
                            var oDS = oForm.ChooseFromLists;
                            var oCFL = oDS.Item(oCFLEvento.ChooseFromListUID);
                            try
                            {
                                // Fetches the meter types tied to the line's MI code. The result's
                                // Count decides whether the list can open at all.
                                var uniqueEmTypes = PlantMaintenanceTools.GetData(MeterReadingResources.GetEmTypesWithSpecifiedMiCode, UDO.Checklists.U_MICode, true);
                                // With no matching types the list is cancelled and a status bar
                                // message explains why, instead of opening an empty or unfiltered
                                // list.
                                if (uniqueEmTypes.Count == 0)
                                {
                                    SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoEmTypesWhichAreAssignedToAnyMiCode");
                                    return;
                                }
                                // Restricts the list's Code field to the fetched values. Bubbling
                                // is left on, so the standard list then opens with this filter.
                                oCFL.SetConditions(PlantMaintenanceTools.GetConditions(uniqueEmTypes, "Code"));
                            }
                            finally
                            {
                                // Released even on the early return above.
                                oCFL.ReleaseComObject();
                                oDS.ReleaseComObject();
                            }
                            break;
                        }
                    // Same as the checklist meter type case, but reads the MI code from the route
                    // checklist line found through the route checklist row helper.
                    case "CFL_RouteCheclistEMTypes":
                        {
                            IMaintenanceOrder UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);

                            (UDO as UIUDOBean).LoadFromForm(oForm);
                            // The one-based event row is mapped to the matching route checklist
                            // line before U_MICode is read below.
                            UDO.RouteChecklists.SetCurrentLine(MaintenanceOrderUITools.GetRouteCheckListUdoRowNum(oForm, itemEvent.Row));

                            var oDS = oForm.ChooseFromLists;
                            var oCFL = oDS.Item(oCFLEvento.ChooseFromListUID);
                            try
                            {
                                // Fetches the meter types for the route line's MI code. An empty
                                // result is handled the same way as for checklist lines.
                                var uniqueEmTypes = PlantMaintenanceTools.GetData(MeterReadingResources.GetEmTypesWithSpecifiedMiCode, UDO.RouteChecklists.U_MICode, true);
                                if (uniqueEmTypes.Count == 0)
                                {
                                    SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoEmTypesWhichAreAssignedToAnyMiCode");
                                    return;
                                }
                                oCFL.SetConditions(PlantMaintenanceTools.GetConditions(uniqueEmTypes, "Code"));
                            }
                            finally
                            {
                                oCFL.ReleaseComObject();
                                oDS.ReleaseComObject();
                            }
                            break;
                        }
                    // Aspect point picker on a checklist line. It opens a data selector over the
                    // points of that line's maintainable item.
                    case "CFL_CheckListAspPoints":
                        {
                            DataSelectorType = oCFLEvento.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;

                            IMaintenanceOrder UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);

                            (UDO as UIUDOBean).LoadFromForm(oForm);

                            try
                            {
                                // Positioning happens inside the try, so even if the row lookup
                                // throws, the finally still cancels the standard list.
                                UDO.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(oForm, DataSelectorRowNo + 1));
                                DataSelectorForm.FormUid = FormUID;
                                // The MI code is escaped and put into the query's placeholder. A
                                // null code passes through EscapeSqlLiteral as null and leaves the
                                // placeholder empty.
                                DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIAspectPoints, EscapeSqlLiteral(UDO.Checklists.U_MICode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelectorTitle");
                                DataSelectorForm.GridCaptions = new string[] {
                                    Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_CodeColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_DescriptionColumn")
                                };
                                // Both columns, code and description, are visible.
                                DataSelectorForm.GridVisibles = new bool[] { true, true };
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                    // Method code picker on a checklist line. It uses the same steps as the aspect
                    // point case, but with the MI method code query and a single column.
                    case "CFL_CheckListMethodCode":
                        {
                            DataSelectorType = oCFLEvento.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;

                            IMaintenanceOrder UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);

                            (UDO as UIUDOBean).LoadFromForm(oForm);

                            try
                            {
                                UDO.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(oForm, DataSelectorRowNo + 1));
                                DataSelectorForm.FormUid = FormUID;
                                // The escaped MI code of the current checklist line fills the
                                // query's placeholder.
                                DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIMethodCodes, EscapeSqlLiteral(UDO.Checklists.U_MICode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_Methods_DataSelectorTitle");
                                // A single caption and a single visibility flag, matching the one
                                // column this selector shows.
                                DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_Methods_DataSelector_MethodColumn") };
                                DataSelectorForm.GridVisibles = new bool[] { true };
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                    // Condition picker on a checklist line. It uses the same steps as the aspect
                    // point case, with the MI conditions query and two columns.
                    case "CFL_CheckListCondition":
                        {
                            DataSelectorType = oCFLEvento.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;

                            IMaintenanceOrder UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);

                            (UDO as UIUDOBean).LoadFromForm(oForm);

                            try
                            {
                                UDO.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(oForm, DataSelectorRowNo + 1));
                                DataSelectorForm.FormUid = FormUID;
                                // The escaped MI code of the current checklist line selects which
                                // conditions are listed.
                                DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIConditions, EscapeSqlLiteral(UDO.Checklists.U_MICode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_Conditions_DataSelectorTitle");
                                DataSelectorForm.GridCaptions = new string[] {
                                    Translation.GetTranslatedMessage("DORBEFEN_Conditions_DataSelector_ConditionColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_Conditions_DataSelector_DescriptionColumn")
                                };
                                DataSelectorForm.GridVisibles = new bool[] { true, true };
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                            break;
                        }

                    // Aspect picker on a route checklist line. It opens a selector over the
                    // aspects of the line's maintainable item and needs an MI code to be set
                    // first.
                    case "CFL_RouteCheckListAspects":
                        {
                            DataSelectorType = oCFLEvento.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;

                            IMaintenanceOrder UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);

                            (UDO as UIUDOBean).LoadFromForm(oForm);

                            try
                            {
                                // The one-based form row is mapped to the route checklist line
                                // before its MI code is read.
                                UDO.RouteChecklists.SetCurrentLine(MaintenanceOrderUITools.GetRouteCheckListUdoRowNum(oForm, DataSelectorRowNo + 1));

                                var micode = UDO.RouteChecklists.U_MICode;
                                // Blank or whitespace-only codes count as missing, and the user is
                                // asked to pick an MI code first.
                                if (string.IsNullOrWhiteSpace(micode))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                    // The return leaves the try, so the finally still cancels the
                                    // standard list and no selector opens.
                                    return;
                                }

                                DataSelectorForm.FormUid = FormUID;
                                // The checked MI code, with its quotes doubled, fills the aspects
                                // query.
                                DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIAspects, EscapeSqlLiteral(micode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
                                // There are seventeen captions in query column order. No
                                // GridVisibles array is set in this case.
                                DataSelectorForm.GridCaptions = new string[] {
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectDescriptionColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MethodCodeColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_NominalValueColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_UoMColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinCriticalColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinToleranceColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinStdWOColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinPrevWOColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeWOColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxCriticalColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxToleranceColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxStdWOColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxPrevWOColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeWOColumn")
                                };
                                // Loads the aspect selector with the settings above.
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                    // Point type picker on a route checklist line. It follows the route aspect
                    // case, with the same MI code check, but uses the point types query and two
                    // columns.
                    case "CFL_RouteCheckListPointTypes":
                        {
                            DataSelectorType = oCFLEvento.ChooseFromListUID;
                            DataSelectorRowNo = itemEvent.Row - 1;

                            IMaintenanceOrder UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);

                            (UDO as UIUDOBean).LoadFromForm(oForm);

                            try
                            {
                                UDO.RouteChecklists.SetCurrentLine(MaintenanceOrderUITools.GetRouteCheckListUdoRowNum(oForm, DataSelectorRowNo + 1));

                                var micode = UDO.RouteChecklists.U_MICode;
                                if (string.IsNullOrWhiteSpace(micode))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                                    return;
                                }

                                DataSelectorForm.FormUid = FormUID;
                                // The checked and escaped MI code fills the point types query.
                                DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIPointTypes, EscapeSqlLiteral(micode));
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_Title");
                                DataSelectorForm.GridCaptions = new string[] {
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeColumn"),
                                    Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeDescriptionColumn")
                                };
                                DataSelectorForm.GridVisibles = new bool[] { true, true };
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                    // Route maintenance order picker. It lists all maintenance orders with their
                    // series name, with no filter by the current order.
                    case "CFL_RouteMainOrders":
                        {
                            try
                            {
                                DataSelectorType = oCFLEvento.ChooseFromListUID;
                                DataSelectorRowNo = itemEvent.Row - 1;
                                DataSelectorForm.FormUid = FormUID;
                                // The LEFT OUTER JOIN keeps orders whose Series has no row in
                                // NNM1. Their SeriesName comes back as null instead of the order
                                // being dropped.
                                DataSelectorForm.DataTable = @"SELECT ""T0"".""DocEntry"", ""T0"".""DocNum"", ""T1"".""SeriesName"", ""T0"".""U_MICode"", ""T0"".""U_ProblemCode"", ""T0"".""U_MIClassCode"" FROM ""@DORBEFEN_OMTR"" AS ""T0"" LEFT OUTER JOIN ""NNM1"" AS ""T1"" ON ""T0"".""Series"" = ""T1"".""Series""";
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_MaintenanceOrderIdDataSelectorTitle");
                                DataSelectorForm.GridCaptions = new string[] {
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_DocEntryColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_DocNumColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_SeriesNameColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_MICodeColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_ProblemCodeColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_MIClassCodeColumn")
                                    };
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                            break;
                        }

                    // Route template picker. It lists every template with its problem code and MI
                    // code.
                    case "CFL_RouteTempCode":
                        {
                            // This literal equals the case's UID, so it records the same value the
                            // other cases take from the event.
                            DataSelectorType = "CFL_RouteTempCode";
                            try
                            {
                                DataSelectorRowNo = itemEvent.Row - 1;

                                DataSelectorForm.FormUid = FormUID;
                                DataSelectorForm.DataTable = @"SELECT ""Code"", ""U_ProblemCode"", ""U_MICode"" FROM ""@DORBEFEN_OMOT""";
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");
                                DataSelectorForm.GridCaptions = new string[] {
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn")
                                    };
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                            break;
                        }

                    // Source order picker. It lists maintenance orders whose numbering series
                    // belongs to the object code DORBEFEN_MainOrder. No row number is recorded for
                    // this list.
                    case "CFL_SourceMOCode":
                        {
                            try
                            {
                                // The list UID is recorded. DataSelectorRowNo is not set in this
                                // case.
                                DataSelectorType = oCFLEvento.ChooseFromListUID;
                                DataSelectorForm.FormUid = FormUID;
                                // The two queries differ only in the prefix on the object code
                                // literal, N on HANA and n otherwise. The INNER JOIN drops orders
                                // with no matching series row.
                                DataSelectorForm.DataTable = ConnectionHolder.DbType == DatabaseType.HANADB
                                    ? @"SELECT ""T0"".""DocEntry"", ""T1"".""SeriesName"", ""T0"".""DocNum"", ""T0"".""U_ProblemCode"", ""T0"".""U_MIClassCode"", ""T0"".""U_MICategoryCode"", ""T0"".""U_TemplateMO"" FROM ""@DORBEFEN_OMTR"" AS ""T0"" INNER JOIN ""NNM1"" AS ""T1"" ON ""T0"".""Series"" = ""T1"".""Series"" WHERE ""T1"".""ObjectCode"" = N'DORBEFEN_MainOrder'"
                                    : @"SELECT ""T0"".""DocEntry"", ""T1"".""SeriesName"", ""T0"".""DocNum"", ""T0"".""U_ProblemCode"", ""T0"".""U_MIClassCode"", ""T0"".""U_MICategoryCode"", ""T0"".""U_TemplateMO"" FROM ""@DORBEFEN_OMTR"" AS ""T0"" INNER JOIN ""NNM1"" AS ""T1"" ON ""T0"".""Series"" = ""T1"".""Series"" WHERE ""T1"".""ObjectCode"" = n'DORBEFEN_MainOrder'";
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelectorTitle");
                                DataSelectorForm.GridCaptions = new string[] {Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_DocIdColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_SeriesColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_DocNoColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_ProblemCodeColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_MIClassCodeColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_MICategoryCodeColumn"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrder_DataSelector_TemplateCodeColumn")
                                    };
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                            break;
                        }
                    // MI category picker. It narrows the standard list by the class code currently
                    // on the order header.
                    case "CFL_MICategoryCode":
                        {
                            IMaintenanceOrder UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                            (UDO as UIUDOBean).LoadFromForm(oForm);

                            var oDS = oForm.ChooseFromLists;
                            var oCFL = oDS.Item(oCFLEvento.ChooseFromListUID);
                            try
                            {
                                // The "MI" argument goes with the MI class code. The MO category
                                // case below passes "MO" with the MO class code.
                                oCFL.SetConditions(PlantMaintenanceTools.GetCategoryChooseFromListConditions(UDO.U_MIClassCode, "MI"));
                            }
                            finally
                            {
                                oCFL.ReleaseComObject();
                                oDS.ReleaseComObject();
                            }
                            break;
                        }
                    // MO category picker. It narrows the standard list by the order header's MO
                    // class code.
                    case "CFL_MOCategoryCode":
                        {
                            IMaintenanceOrder UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                            (UDO as UIUDOBean).LoadFromForm(oForm);

                            var oDS = oForm.ChooseFromLists;
                            var oCFL = oDS.Item(oCFLEvento.ChooseFromListUID);
                            try
                            {
                                // Conditions are built from the MO class code on the form, even if
                                // it has not been saved yet.
                                oCFL.SetConditions(PlantMaintenanceTools.GetCategoryChooseFromListConditions(UDO.U_MOClassCode, "MO"));
                            }
                            finally
                            {
                                oCFL.ReleaseComObject();
                                oDS.ReleaseComObject();
                            }
                            break;
                        }
                    // Maintainable item picker on the header. It narrows the standard list by the
                    // class and category currently chosen on the order.
                    case "CFL_MICode":
                        {
                            // Fetched before the order is loaded. If loading throws, these two
                            // objects are not released here, because the try starts further down.
                            var oDS = oForm.ChooseFromLists;
                            var oCFL = oDS.Item(oCFLEvento.ChooseFromListUID);

                            IMaintenanceOrder UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                            (UDO as UIUDOBean).LoadFromForm(oForm);

                            try
                            {
                                // Only class and category are supplied. The last two arguments are
                                // passed as empty strings.
                                oCFL.SetConditions(PlantMaintenanceTools.GetMaintenableItemChooseFromListConditions(UDO.U_MIClassCode, UDO.U_MICategoryCode, "", ""));
                            }
                            finally
                            {
                                oCFL.ReleaseComObject();
                                oDS.ReleaseComObject();
                            }
                            break;
                        }
                    // History picker for meter reading documents. It uses data stored earlier for
                    // this form under a key built from its unique ID.
                    case "CFL_OpenMeterReadingDocuments":
                        {
                            // Runs before the lookup, so it also runs when no stored data is
                            // found.
                            MaintenanceOrderContextMenuEventHandler.HideHidedControls(oForm);

                            // The key is the form's unique ID followed by
                            // _DORBEFEN_MaintainableItem_ShowRecordsHistory. A form with ID F_12
                            // looks up F_12_DORBEFEN_MaintainableItem_ShowRecordsHistory.
                            var formUid = $"{oForm.UniqueID}_{"DORBEFEN_MaintainableItem_ShowRecordsHistory"}";
                            if (!MaintenanceOrderContextMenuInitializer.InspectionReadingsData.ContainsKey(formUid))
                            {
                                // If no data was stored for this form, the case exits without
                                // setting conditions or cancelling, so the standard list opens
                                // with no filter from here.
                                break;
                            }

                            // This entry supplies the order DocEntry and checklist line number
                            // that limit which reading documents are listed.
                            var inspectionReadingData = MaintenanceOrderContextMenuInitializer.InspectionReadingsData[formUid];

                            var oDS = oForm.ChooseFromLists;
                            var oCFL = oDS.Item(oCFLEvento.ChooseFromListUID);
                            try
                            {
                                // Both values are turned into strings and passed to the reading
                                // documents query.
                                var inspectionReadingDocEntries = PlantMaintenanceTools.GetData(MeterReadingResources.GetMeterReadingDocumentDocEnries, inspectionReadingData.DocEntry.ToString(), inspectionReadingData.ChecklistLineNum.ToString(), false);
                                // With no reading documents the list is cancelled and a message
                                // shown, so an empty list never opens.
                                if (inspectionReadingDocEntries.Count == 0)
                                {
                                    SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoReadingDocuments");
                                    return;
                                }

                                // Restricts the list's DocEntry field to the documents found, then
                                // lets the standard list open.
                                oCFL.SetConditions(PlantMaintenanceTools.GetConditions(inspectionReadingDocEntries, "DocEntry"));
                            }
                            finally
                            {
                                oCFL.ReleaseComObject();
                                oDS.ReleaseComObject();
                            }
                            break;
                        }
                    // Inspection reading counterpart of the meter reading case. It uses the same
                    // stored data and key, with the inspection reading query and its own
                    // empty-result message.
                    case "CFL_OpenInspectionReadingDocuments":
                        {
                            // As in the meter case, this runs before the stored data is checked.
                            MaintenanceOrderContextMenuEventHandler.HideHidedControls(oForm);

                            var formUid = $"{oForm.UniqueID}_{"DORBEFEN_MaintainableItem_ShowRecordsHistory"}";
                            if (!MaintenanceOrderContextMenuInitializer.InspectionReadingsData.ContainsKey(formUid))
                            {
                                break;
                            }

                            var inspectionReadingData = MaintenanceOrderContextMenuInitializer.InspectionReadingsData[formUid];

                            var oDS = oForm.ChooseFromLists;
                            var oCFL = oDS.Item(oCFLEvento.ChooseFromListUID);
                            try
                            {
                                // Queries inspection reading documents for the stored order
                                // DocEntry and checklist line number.
                                var inspectionReadingDocEntries = PlantMaintenanceTools.GetData(InspectionReadingResources.GetInspectionReadingDocumentDocEnries, inspectionReadingData.DocEntry.ToString(), inspectionReadingData.ChecklistLineNum.ToString(), false);
                                if (inspectionReadingDocEntries.Count == 0)
                                {
                                    SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_InspectionReading_ThereAreNoReadingDocuments");
                                    return;
                                }

                                oCFL.SetConditions(PlantMaintenanceTools.GetConditions(inspectionReadingDocEntries, "DocEntry"));
                            }
                            finally
                            {
                                oCFL.ReleaseComObject();
                                oDS.ReleaseComObject();
                            }
                            break;
                        }
                    // Material list picker on the header. It narrows the standard list by the
                    // order's material list class.
                    case "CFL_MatListCode":
                        {
                            var oDS = oForm.ChooseFromLists;
                            var oCFL = oDS.Item(oCFLEvento.ChooseFromListUID);

                            IMaintenanceOrder UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                            (UDO as UIUDOBean).LoadFromForm(oForm);

                            try
                            {
                                // The class value is read from the order as loaded from the form.
                                oCFL.SetConditions(PlantMaintenanceTools.GetMaterialListChooseFromListConditions(UDO.U_MaterialListClass));
                            }
                            finally
                            {
                                oCFL.ReleaseComObject();
                                oDS.ReleaseComObject();
                            }
                            break;
                        }
                    // Route material list class and code pickers. Both need a route order in the
                    // form's user data source first, and only the code picker is filtered.
                    case "CFL_RouteMatListClass":
                    case "CFL_RouteMatListCode":
                        {
                            // All five COM objects fetched here are released together in the
                            // finally at the end of this case.
                            var items = oForm.Items;
                            var dataSource = oForm.DataSources;
                            var userDataSources = dataSource.UserDataSources;

                            // RTempMO and RMLClass are user data sources on the form. Their
                            // ValueEx gives the current text.
                            var tempMO = userDataSources.Item("RTempMO");
                            var matListClass = userDataSources.Item("RMLClass");

                            try
                            {
                                // An empty route order blocks both pickers and shows a message.
                                // The return still runs the finally, which frees the COM objects.
                                if (string.IsNullOrEmpty(tempMO.ValueEx))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_MaintenanceOrder_FirstYouNeedToSelectRouteMO");
                                    SetBubbleEvent(false);
                                    return;
                                }
                                // The class picker skips this block and opens unfiltered. The code
                                // picker is limited to the class chosen in RMLClass.
                                if (oCFLEvento.ChooseFromListUID == "CFL_RouteMatListCode")
                                {
                                    var oDS = oForm.ChooseFromLists;
                                    var oCFL = oDS.Item(oCFLEvento.ChooseFromListUID);
                                    IMaintenanceOrder UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                    (UDO as UIUDOBean).LoadFromForm(oForm);
                                    try
                                    {
                                        // The filter uses the class from the user data source, not
                                        // from the loaded order.
                                        oCFL.SetConditions(PlantMaintenanceTools.GetMaterialListChooseFromListConditions(matListClass.ValueEx));
                                    }
                                    finally
                                    {
                                        oCFL.ReleaseComObject();
                                        oDS.ReleaseComObject();
                                    }
                                }
                            }
                            finally
                            {
                                // Releases the data sources and collections fetched above in one
                                // call, on every path through this case.
                                new object[] { matListClass, tempMO, userDataSources, dataSource, items }.ReleaseComObject();
                            }

                            break;
                        }
                }
            }
            finally
            {
                // These are the last releases for every path through the switch, including the
                // early returns inside cases.
                oCFLEvento.ReleaseComObject();
                oForm.ReleaseComObject();
            }
        }

    }
}
