/*
 * Handles the before-event fired when a link arrow in a grid cell on the maintenance order form is
 * pressed, and opens the record that the cell points to. It first switches on the grid (ItemUID)
 * and then on the column (ColUID). For the order's own lines it builds a maintenance order object,
 * loads it from the form, moves the chosen child collection to the pressed row and reads one
 * field. For route grids it reads the value straight from a form data table, and for DORBEFEN_MTR7
 * it reads the cells from the matrix itself. A form is opened only when the value is non-empty,
 * and the COM objects taken along the way are released in finally blocks, with the form released
 * last.
 */
#region

using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.UI;

using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

#endregion
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    /// <summary>
    /// Registers this handler for item events on the form type "DORBEFEN_MainOrd" only; grids on other
    /// forms never reach it.
    /// </summary>
    [EnableEvent("DORBEFEN_MainOrd")]
    class MaintenanceOrderEventHandler: ApplicationItemEvent
    {
        /// <summary>
        /// PostSharp's Log aspect wraps this method with entry and exit logging. The method returns
        /// nothing. Its effects are the forms it opens and, in a few branches, a call to
        /// SetBubbleEvent(false), which stops the platform's own link handling after a custom form
        /// has been opened.
        /// </summary>
        [Log]
        #region OnMatrixLinkPressedBefore
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form comes from the event and is released by the outer finally. That happens
            // after any inner finally block has released its own objects, whichever branch ran.
            var form = itemEvent.CurrentForm;
            {
                try
                {
                    // Grid IDs not listed as cases fall to the default branch. That branch handles
                    // only DORBEFEN_MTR7 and ignores every other grid.
                    switch (itemEvent.ItemUID)
                    {
                        // Rows of DORBEFEN_MTR1 map one-to-one to the order's Tasks lines, so the
                        // line index is the matrix row minus one.
                        case "DORBEFEN_MTR1":
                           
                            // Only the TaskCode and Trade columns react here; a press in any other
                            // column of this grid does nothing and the event keeps bubbling.
                            switch (itemEvent.ColUID)
                            {
                                case "TaskCode": 
                                    {
                                        // A new order object is built for every press and filled
                                        // from the open form, so the value read is the one the
                                        // form holds at the moment of the press.
                                        IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                        (mo as UIUDOBean).LoadFromForm(form);
                                        mo.Tasks.SetCurrentLine(itemEvent.Row-1);
                                        // An empty task code opens nothing, and because
                                        // SetBubbleEvent is not called, the event continues.
                                        if (!string.IsNullOrEmpty(mo.Tasks.U_TaskCode))
                                            FormOpener.OpenMasterDataForm("DORBEFEN_Task",mo.Tasks.U_TaskCode, ObjectTypes.MaintenanceTask);
                                    }
                                    break;
                                // Same steps as TaskCode, but this reads the trade of the selected
                                // task line and opens the trade master data.
                                case "Trade": 
                                {
                                    IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                    (mo as UIUDOBean).LoadFromForm(form);
                                    mo.Tasks.SetCurrentLine(itemEvent.Row-1);
                                    if (!string.IsNullOrEmpty(mo.Tasks.U_Trade))
                                        FormOpener.OpenMasterDataForm("DORBEFEN_Trade",mo.Tasks.U_Trade, ObjectTypes.MaintenanceTrade);
                                }
                                    break;
                            }
                            break;
                        // The checklist grid does not map rows by subtracting one. Each case
                        // passes the raw matrix row to
                        // MaintenanceOrderUITools.GetCheckListUdoRowNum and selects the collection
                        // line that the helper returns.
                        case "CheckMtx":
                            switch (itemEvent.ColUID)
                            {
                                case "CheckCode": 
                                {
                                    // Each checklist case repeats the same three steps: build the
                                    // order, load it from the form, then position Checklists. Only
                                    // the field read and the form opened differ.
                                    IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                    (mo as UIUDOBean).LoadFromForm(form);
                                        mo.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(form, itemEvent.Row));
                                    // The check code opens the checkpoint template master data on
                                    // DORBEFEN_TempCheck.
                                    if (!string.IsNullOrEmpty(mo.Checklists.U_CheckCode))
                                        FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck",mo.Checklists.U_CheckCode, ObjectTypes.EquipmentCheckpointTemplate);
                                }
                                    break;
                                // The meter type only decides whether the meter type form opens.
                                // The value itself is not handed on, because LoadForm receives
                                // null.
                                case "MeterType": 
                                {
                                    IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                    (mo as UIUDOBean).LoadFromForm(form);
                                        mo.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(form,itemEvent.Row));
                                    if (!string.IsNullOrEmpty(mo.Checklists.U_MeterType))
                                        FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm(null);
                                }
                                    break;
                                      
                                // The meter reading document opens only when the checkpoint type
                                // is MeterReading and a reading number is present.
                                case "MeterRead":
                                    {
                                        IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                        (mo as UIUDOBean).LoadFromForm(form);
                                        mo.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(form, itemEvent.Row));
                                        // InspRead below uses the opposite type test, so for any
                                        // one checklist line at most one of the two reading
                                        // columns can open a document.
                                        if ((mo.Checklists.U_Type == CheckpointType.MeterReading) && !string.IsNullOrEmpty(mo.Checklists.U_ReadingDocNo))
                                            FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", mo.Checklists.U_ReadingDocNo, ObjectTypes.EquipmentMeterReading);
                                    }
                                    break;
                                case "InspRead": 
                                    {
                                        IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                        (mo as UIUDOBean).LoadFromForm(form);
                                        mo.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(form, itemEvent.Row));
                                        // Every type other than MeterReading is routed to the
                                        // inspection reading document, provided an inspection
                                        // document number is set.
                                        if ((mo.Checklists.U_Type != CheckpointType.MeterReading) && (!string.IsNullOrEmpty(mo.Checklists.U_InspectionDocNo)))
                                            FormOpener.OpenDocumentForm("DORBEFEN_InspectionRead", mo.Checklists.U_InspectionDocNo, ObjectTypes.EquipmentInspectionReading);
                                    }
                                    break;
                                 
                                // Findings works like MeterType: a non-empty value only gates
                                // opening the findings form, and nothing from the row is passed to
                                // it.
                                case "Findings": 
                                {
                                    IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                    (mo as UIUDOBean).LoadFromForm(form);
                                        mo.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(form, itemEvent.Row));
                                    if (!string.IsNullOrEmpty(mo.Checklists.U_Findings))
                                        FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm(null);
                                }
                                    break;
                                // The main item code of the checklist line opens the main item
                                // master data on DORBEFEN_MainItem.
                                case "MICode": 
                                {
                                    IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                    (mo as UIUDOBean).LoadFromForm(form);
                                        mo.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(form, itemEvent.Row));
                                    if (!string.IsNullOrEmpty(mo.Checklists.U_MICode))
                                        FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", mo.Checklists.U_MICode, ObjectTypes.MaintenanceMainItem);
                                }
                                    break;
                                // The template order referenced by the checklist line opens as
                                // master data on DORBEFEN_MainOrdTemp.
                                case "TemplateMO": 
                                {
                                    IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                    (mo as UIUDOBean).LoadFromForm(form);
                                        mo.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(form, itemEvent.Row));
                                    if (!string.IsNullOrEmpty(mo.Checklists.U_TemplateMO))
                                        FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", mo.Checklists.U_TemplateMO, ObjectTypes.MaintenanceOrderTemplate);
                                }
                                    break;
                                // This opens another maintenance order document on the same form
                                // type, DORBEFEN_MainOrd, so following the link leads to a new
                                // instance of the form this handler serves.
                                case "MODocument": 
                                {
                                    IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                    (mo as UIUDOBean).LoadFromForm(form);
                                        mo.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(form, itemEvent.Row));
                                    if (!string.IsNullOrEmpty(mo.Checklists.U_MainOrderDocument))
                                        FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", mo.Checklists.U_MainOrderDocument, ObjectTypes.MaintenanceOrder);
                                }
                                    break;
                                // This column is read from the form's Checklist data table instead
                                // of through the order object. It uses row Row - 1, so matrix row
                                // 1 reads table row 0.
                                case "PhsMICode":  {
                                    var phs = GetDataTableValue(form, "Checklist", "PhsMICode", itemEvent.Row - 1);
                                    if (!string.IsNullOrEmpty(phs))
                                        FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", phs, ObjectTypes.MaintenanceMainItem);
                                }
                                    break;
                            }
                            break;
                        // Four grids share the column handling below. Two of them map rows
                        // directly (Materials, Tools), and two are route grids whose rows are
                        // mapped through helper methods.
                        case "DORBEFEN_MTR3":
                        case "DORBEFEN_MTR4":
                        case "CurrMat":
                        case "CurrTools":
                            switch (itemEvent.ColUID)
                            {
                                // RevCode resolves the line's item code to a maintainable item
                                // record and opens that record.
                                case "RevCode":
                                    {
                                        IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                        (mo as UIUDOBean).LoadFromForm(form);
                                        // itemCode starts empty and is assigned inside the test
                                        // further down.
                                        var itemCode = "";
                                        // udo is dynamic because it may hold any one of four
                                        // different collection types. Its members are resolved at
                                        // run time, so a member that is missing on the chosen
                                        // collection throws at that point instead of failing to
                                        // compile.
                                        dynamic udo = null;
                                        // The inner switch tests ItemUID again to choose the
                                        // collection; the outer cases already limit ItemUID to
                                        // these four IDs.
                                        switch (itemEvent.ItemUID)
                                        {

                                            case "DORBEFEN_MTR3":
                                                // Materials and Tools use the direct mapping, matrix
                                                // row minus one.
                                                mo.Materials.SetCurrentLine(itemEvent.Row - 1);
                                                udo = mo.Materials;
                                                break;
                                            case "DORBEFEN_MTR4":
                                                mo.Tools.SetCurrentLine(itemEvent.Row - 1);
                                                udo = mo.Tools;
                                                break;
                                            case "CurrMat":
                                                // Route grids pass the raw matrix row to
                                                // GetRouteMaterialsUdoRowNum and select whatever
                                                // line it returns.
                                                mo.RouteMaterials.SetCurrentLine(MaintenanceOrderUITools.GetRouteMaterialsUdoRowNum(form, itemEvent.Row));
                                                udo = mo.RouteMaterials;
                                                break;
                                            case "CurrTools":
                                                // Route tools are mapped the same way, through
                                                // GetRouteToolsUdoRowNum.
                                                mo.RouteTools.SetCurrentLine(MaintenanceOrderUITools.GetRouteToolsUdoRowNum(form, itemEvent.Row));
                                                udo = mo.RouteTools;
                                                break;
                                           
                                        }

                                        // The null test runs first. The assignment inside
                                        // IsNullOrEmpty then stores the code that the lookup below
                                        // uses.
                                        if (udo != null && !(udo.U_ItemCode == null))
                                            if ((!string.IsNullOrEmpty(itemCode = udo.U_ItemCode)))
                                            {
                                                // The item code is turned into the ID of its
                                                // maintainable item record. If the result is empty,
                                                // no form opens.
                                                var detailsId =
                                                    PlantMaintenanceTools.GetItemDetailsId(itemCode);
                                                if (!string.IsNullOrEmpty(detailsId))
                                                    FormOpener.OpenMasterDataForm("DORBEFEN_1", detailsId, ObjectTypes.MaintainableItem);
                                            }
                                    }
                                    break;
                                // MICode takes the same collection choice as RevCode and opens the
                                // main item of the chosen line.
                                case "MICode":
                                    {
                                        IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                        (mo as UIUDOBean).LoadFromForm(form);
                                        var MICode = "";
                                        dynamic udo = null;
                                        switch (itemEvent.ItemUID)
                                        {

                                            case "DORBEFEN_MTR3":
                                                mo.Materials.SetCurrentLine(itemEvent.Row - 1);
                                                udo = mo.Materials;
                                                break;
                                            case "DORBEFEN_MTR4":
                                                mo.Tools.SetCurrentLine(itemEvent.Row - 1);
                                                udo = mo.Tools;
                                                break;
                                            case "CurrMat":
                                                mo.RouteMaterials.SetCurrentLine(MaintenanceOrderUITools.GetRouteMaterialsUdoRowNum(form, itemEvent.Row));
                                                udo = mo.RouteMaterials;
                                                break;
                                            case "CurrTools":
                                                mo.RouteTools.SetCurrentLine(MaintenanceOrderUITools.GetRouteToolsUdoRowNum(form, itemEvent.Row));
                                                udo = mo.RouteTools;
                                                break;
                                            
                                        }

                                        // Once a collection is chosen, only a non-empty U_MICode
                                        // opens the main item form.
                                        if (udo != null)
                                            if (!string.IsNullOrEmpty(MICode = udo.U_MICode))
                                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", MICode, ObjectTypes.MaintenanceMainItem);
                                    }
                                    break;
                                // EQCard needs both an item code and an equipment card on the line
                                // to find the card.
                                case "EQCard": {
                                        IMaintenanceOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                        (mo as UIUDOBean).LoadFromForm(form);
                                        var itemCode = "";
                                        var equipmentCard = "";
                                        // udo is dynamic here for the same reason as in RevCode:
                                        // the four collections are different types.
                                        dynamic udo = null;
                                        switch (itemEvent.ItemUID)
                                        {

                                            case "DORBEFEN_MTR3":
                                                mo.Materials.SetCurrentLine(itemEvent.Row - 1);
                                                udo = mo.Materials;
                                                break;
                                            case "DORBEFEN_MTR4":
                                                mo.Tools.SetCurrentLine(itemEvent.Row - 1);
                                                udo = mo.Tools;
                                                break;
                                            case "CurrMat":
                                                mo.RouteMaterials.SetCurrentLine(MaintenanceOrderUITools.GetRouteMaterialsUdoRowNum(form, itemEvent.Row));
                                                udo = mo.RouteMaterials;
                                                break;
                                            case "CurrTools":
                                                mo.RouteTools.SetCurrentLine(MaintenanceOrderUITools.GetRouteToolsUdoRowNum(form, itemEvent.Row));
                                                udo = mo.RouteTools;
                                                break;
                                           
                                        }

                                        // Because && short-circuits, U_EquipmentCard is read only
                                        // when the item code is non-empty.
                                        if (udo != null)
                                            if (!string.IsNullOrEmpty(itemCode = udo.U_ItemCode) && !string.IsNullOrEmpty(equipmentCard = udo.U_EquipmentCard))
                                            {
                                                // The item code and card are resolved to an
                                                // equipment card ID through MaintainableItemTools,
                                                // called with an empty first argument.
                                                var eqCardId =
                                                    MaintainableItemTools.GetEquipmentCardId("",itemCode, equipmentCard);
                                                // The card opens in the platform's built-in Install
                                                // Base form through Application.OpenForm, with the
                                                // ID as its key, instead of through FormOpener.
                                                if (!string.IsNullOrEmpty(eqCardId))

                                                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_InstallBase,
                                                        "", eqCardId);
                                            }
                                    }
                                    break;
                            }
                            break;
                        // Rows of DORBEFEN_MTR8 map to RouteMaintenanceOrders lines as Row - 1.
                        // Each case loads a separate order object named rmo.
                        case "DORBEFEN_MTR8":
                            switch (itemEvent.ColUID)
                            {
                                // The template code of the route order line opens the order
                                // template master data.
                                case "TemplCode":
                                    {
                                        IMaintenanceOrder rmo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                        (rmo as UIUDOBean).LoadFromForm(form);
                                        rmo.RouteMaintenanceOrders.SetCurrentLine(itemEvent.Row - 1);
                                        if (!string.IsNullOrEmpty(rmo.RouteMaintenanceOrders.U_Code))
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", rmo.RouteMaintenanceOrders.U_Code, ObjectTypes.MaintenanceOrderTemplate);
                                    }
                                    break;
                                // The route line's main item code opens the main item master data.
                                case "MICode":
                                    {
                                        IMaintenanceOrder rmo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                        (rmo as UIUDOBean).LoadFromForm(form);
                                        rmo.RouteMaintenanceOrders.SetCurrentLine(itemEvent.Row - 1);
                                        if (!string.IsNullOrEmpty(rmo.RouteMaintenanceOrders.U_MICode))
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", rmo.RouteMaintenanceOrders.U_MICode, ObjectTypes.MaintenanceMainItem);
                                    }
                                    break;
                                // MODoc opens the referenced order on DORBEFEN_MainOrd, the same
                                // way MODocument does for checklist lines.
                                case "MODoc":
                                    {
                                        IMaintenanceOrder rmo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrder);
                                        (rmo as UIUDOBean).LoadFromForm(form);
                                        rmo.RouteMaintenanceOrders.SetCurrentLine(itemEvent.Row - 1);
                                        if (!string.IsNullOrEmpty(rmo.RouteMaintenanceOrders.U_MO))
                                            FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", rmo.RouteMaintenanceOrders.U_MO, ObjectTypes.MaintenanceOrder);
                                    }
                                    break;
                            }
                            break;
                        // Route tasks and route checks are read from data tables named after the
                        // grid, at zero-based row Row - 1, without building an order object.
                        case "RouteTasks":
                            switch (itemEvent.ColUID)
                            {
                                case "TaskCode":
                                    {
                                        // Matrix row 4, for example, reads the TaskCode column of
                                        // RouteTasks row 3.
                                        var TaskCode = GetDataTableValue(form, "RouteTasks", "TaskCode", itemEvent.Row - 1);
                                        if (!string.IsNullOrEmpty(TaskCode))
                                            FormOpener.OpenMasterDataForm("DORBEFEN_Task", TaskCode, ObjectTypes.MaintenanceTask);
                                    }
                                    break;
                                case "Trade":
                                    {
                                        var Trade = GetDataTableValue(form, "RouteTasks", "Trade", itemEvent.Row - 1);
                                        if (!string.IsNullOrEmpty(Trade))
                                            FormOpener.OpenMasterDataForm("DORBEFEN_Trade", Trade, ObjectTypes.MaintenanceTrade);
                                    }
                                    break;
                            }
                            break;
                        // Each RouteCheck column mirrors the corresponding checklist column, but
                        // it reads from the RouteCheck data table.
                        case "RouteCheck":
                            switch (itemEvent.ColUID)
                            {
                                case "CheckCode":
                                    {
                                        var CheckCode = GetDataTableValue(form, "RouteCheck", "CheckCode", itemEvent.Row - 1);
                                        if (!string.IsNullOrEmpty(CheckCode))
                                            FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", CheckCode, ObjectTypes.EquipmentCheckpointTemplate);
                                    }
                                    break;
                                // As with the checklist grid, the meter type only gates the form;
                                // LoadForm is given null.
                                case "MeterType":
                                    {
                                        var MeterType = GetDataTableValue(form, "RouteCheck", "MeterType", itemEvent.Row - 1);
                                        if (!string.IsNullOrEmpty(MeterType))
                                            FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm(null);
                                    }
                                    break;
                                case "MeterRead":
                                    {
                                        // Here the Type column is compared with the literal "MR",
                                        // whereas the checklist grid compares U_Type with
                                        // CheckpointType.MeterReading.
                                        var Type = GetDataTableValue(form, "RouteCheck", "Type", itemEvent.Row - 1);
                                        if (Type == "MR")
                                        {
                                            // The reading number is read only after the type test
                                            // passes, so rows of any other type never touch the
                                            // MeterRead column.
                                            var MeterRead = GetDataTableValue(form, "RouteCheck", "MeterRead", itemEvent.Row - 1);
                                            if (!string.IsNullOrEmpty(MeterRead))
                                                FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", MeterRead, ObjectTypes.EquipmentMeterReading);
                                        }
                                    }
                                    break;
                                case "InspRead":
                                    {
                                        var Type = GetDataTableValue(form, "RouteCheck", "Type", itemEvent.Row - 1);
                                        // Any Type other than "MR", including an empty string,
                                        // goes on to the inspection reading lookup.
                                        if (Type != "MR")
                                        {
                                            var InsRead = GetDataTableValue(form, "RouteCheck", "InspRead", itemEvent.Row - 1);
                                            if (!string.IsNullOrEmpty(InsRead))
                                                FormOpener.OpenDocumentForm("DORBEFEN_InspectionRead", InsRead, ObjectTypes.EquipmentInspectionReading);
                                        }
                                    }
                                    break;
                                // A non-empty finding only opens the findings form; the value is
                                // not passed to it.
                                case "Findings":
                                    {
                                        var Findings = GetDataTableValue(form, "RouteCheck", "Findings", itemEvent.Row - 1);
                                        if (!string.IsNullOrEmpty(Findings))
                                            FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm(null);
                                    }
                                    break;
                                case "MICode":
                                    {
                                        var MICode = GetDataTableValue(form, "RouteCheck", "MICode", itemEvent.Row - 1);
                                        if (!string.IsNullOrEmpty(MICode))
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", MICode, ObjectTypes.MaintenanceMainItem);
                                    }
                                    break;
                                case "TemplateMO":
                                    {
                                        var TemplateMO = GetDataTableValue(form, "RouteCheck", "TemplateMO", itemEvent.Row - 1);
                                        if (!string.IsNullOrEmpty(TemplateMO))
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", TemplateMO, ObjectTypes.MaintenanceOrderTemplate);
                                    }
                                    break;
                                // PhsMICode opens the same main item form as MICode, using the
                                // other column's code.
                                case "PhsMICode":
                                    {
                                        var PhsMICode = GetDataTableValue(form, "RouteCheck", "PhsMICode", itemEvent.Row - 1);
                                        if (!string.IsNullOrEmpty(PhsMICode))
                                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", PhsMICode, ObjectTypes.MaintenanceMainItem);
                                    }
                                    break;
                            }
                            break;
                        default:
                            // Under default, only DORBEFEN_MTR7 is handled; any other grid leaves
                            // the switch here with no action.
                            if (itemEvent.ItemUID != "DORBEFEN_MTR7")
                                break;
                            switch (itemEvent.ColUID)
                            {
                                // The entry in oprEnCol is paired with the document type chosen in
                                // the oprTpCol combo of the same row.
                                case "oprEnCol":
                                    {
                                        var items = form.Items;
                                        var item = items.Item("DORBEFEN_MTR7");
                                       var matrix = item.Specific as SAPbouiCOM.Matrix;
                                       var columns = matrix.Columns;
                                       var oprEnCol = columns.Item("oprEnCol");
                                       // The column's link button is held here so the default case
                                       // below can retarget it to another object type.
                                       var linkBtn = oprEnCol.ExtendedObject as LinkedButton;


                                       // Both cells are taken from the pressed row; the combo
                                       // gives the type and the edit text gives the key.
                                       var oprTpCol = matrix.GetCellSpecific("oprTpCol",
                                            itemEvent.Row) as ComboBox;
                                        var oprEnCell = matrix.GetCellSpecific("oprEnCol",
                                            itemEvent.Row) as EditText;
                                        // args holds the form that FormOpener returns so the
                                        // finally block can release it; it stays null when nothing
                                        // was opened.
                                        SAPbouiCOM.Form args = null;
                                        try
                                            {
                                                var str = oprTpCol.Value;
                                                var primeryKey = oprEnCell.Value;

                                                // Case order matters here. The guarded cases come
                                                // first, so an empty key for either handled type
                                                // breaks with nothing opened and bubbling left on.
                                                // Without those guards, the plain cases would be
                                                // reached with an empty key.
                                                switch (str)
                                                {
                                                    case "999000002" when string.IsNullOrEmpty(primeryKey):
                                                    case "999000003" when string.IsNullOrEmpty(primeryKey):
                                                        break;

                                                    // Opens the production document for the key and
                                                    // stops bubbling, so the link button does not also
                                                    // act on the press.
                                                    case "999000002":                    
                                                        args = FormOpener.OpenDocumentForm("DORBEFEN_24",
                                                            primeryKey, ObjectTypes.Production);
                                                        SetBubbleEvent(false);
                                                        break;
                                                    // Opens the production issue/receipt document and
                                                    // stops bubbling, in the same way.
                                                    case "999000003":
                                                        args = FormOpener.OpenDocumentForm("DORBEFEN_53",
                                                            primeryKey, ObjectTypes.ProductionIssueReceipt);
                                                        SetBubbleEvent(false);
                                                        break;
                                                    // For any other type, the link button is set to
                                                    // lf_None with the combo value as its linked object
                                                    // type. Bubbling continues, so the button's own link
                                                    // action runs against that type.
                                                    default:
                                                        linkBtn.LinkedObject = BoLinkedObject.lf_None;
                                                        linkBtn.LinkedObjectType = str;
                                                        break;
                                                }
                                            }
                                            finally
                                            {
                                                // Objects are released in roughly the reverse order
                                                // they were taken, starting with the opened form.
                                                Memory.ReleaseComObject(args);
                                                Memory.ReleaseComObject(oprEnCell);
                                                Memory.ReleaseComObject(oprTpCol);
                                                Memory.ReleaseComObject(linkBtn);
                                                Memory.ReleaseComObject(oprEnCol);
                                                Memory.ReleaseComObject(columns);
                                                Memory.ReleaseComObject(matrix);
                                                Memory.ReleaseComObject(item);
                                                Memory.ReleaseComObject(items);

                                            }
                                    }
                                    break;
                                
                                // PiECol pairs the entry with the type in pickTpCol of the same
                                // row. Unlike oprEnCol, this branch does not touch a link button.
                                case "PiECol":
                                {
                                    var items = form.Items;
                                    var item = items.Item("DORBEFEN_MTR7");
                                    var matrix = item.Specific as SAPbouiCOM.Matrix;
                                    var pickTpCell = matrix.GetCellSpecific("pickTpCol", itemEvent.Row) as ComboBox;
                                    var pickEntryCell = matrix.GetCellSpecific("PiECol", itemEvent.Row) as EditText;
                                    SAPbouiCOM.Form args = null;
                                   try
                                       {
                                           var str1 = pickTpCell.Value;
                                           var primeryKey = pickEntryCell.Value;
                                           // A blank or whitespace-only key leaves the case before
                                           // any form opens. The finally block below still runs,
                                           // and bubbling stays on.
                                           if (string.IsNullOrWhiteSpace(primeryKey))
                                               break;
                                           // Both handled types jump to default with goto, so
                                           // bubbling is stopped in one place for them. A
                                           // non-blank key of any other type opens nothing but
                                           // also has bubbling stopped.
                                           switch (str1)
                                           {
                                               case "999000003":
                                                   args = FormOpener.OpenDocumentForm("DORBEFEN_53", primeryKey,
                                                       ObjectTypes.ProductionIssueReceipt);
                                                   goto default;
                                               case "999000002":
                                                   args = FormOpener.OpenDocumentForm("DORBEFEN_24", primeryKey,
                                                       ObjectTypes.Production);
                                                   goto default;
                                               default:
                                                   SetBubbleEvent(false);
                                                   break;
                                           }
                                       }
                                       finally
                                       {
                                           // Only the objects taken in this branch are released.
                                           // The cells read from the matrix are released in this
                                           // block as well.
                                           Memory.ReleaseComObject(args);
                                           Memory.ReleaseComObject(pickEntryCell);
                                           Memory.ReleaseComObject(pickTpCell);
                                           Memory.ReleaseComObject(matrix);
                                           Memory.ReleaseComObject(item);
                                           Memory.ReleaseComObject(items);

                                       }
                                }
                                    break;
                            }
                            break;
                    }
                }
                finally
                {
                    // The form is released last, after every inner finally has run, including when
                    // a branch throws.
                    Memory.ReleaseComObject(form);

                }
              }
            
        }
        #endregion 
        

    }
}
