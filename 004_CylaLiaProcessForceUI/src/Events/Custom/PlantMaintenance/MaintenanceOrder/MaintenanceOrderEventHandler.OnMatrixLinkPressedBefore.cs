/*
 * Handles the "before" press of link arrows in the matrices of the maintenance order form, and
 * opens the master-data or document form that the pressed cell refers to. It switches first on the
 * matrix item ID and then on the column ID. For document-backed grids it builds a maintenance
 * order UDO from the form with LoadFromForm, moves the right line collection to the pressed row
 * and reads the key from it. Route grids read the key straight from a form data table. An empty
 * key opens nothing, and every COM reference taken here, including the current form, is released
 * in finally blocks.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    /// <summary>
    /// The handler is registered only for forms of type "DORBEFEN_MainOrd", the maintenance order
    /// form.
    /// </summary>
    internal partial class MaintenanceOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the client follows a matrix link arrow, and resolves the target itself from
        /// the pressed row. Only the DORBEFEN_MTR7 branches call SetBubbleEvent(false); every other
        /// branch leaves the bubble flag as it is. A matrix or column ID not listed here falls
        /// through with no action.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The current form is taken once here and shared by every branch. Because the method
            // has try/finally and no catch, the outer finally releases the form on every exit, and
            // exceptions still reach the caller.
            var Form = itemEvent.CurrentForm;
            try
            {
                // Dispatch has two levels: ItemUID picks the grid, then ColUID picks the column
                // whose link was pressed.
                switch (itemEvent.ItemUID)
                {
                    case "DORBEFEN_MTR1":
                        switch (itemEvent.ColUID)
                        {
                            case "TaskCode":
                                {
                                    // A new maintenance order object is built on every press and
                                    // filled from the form, so the key read below comes from the
                                    // form's current data.
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    maintenanceOrderUDF.Tasks.SetCurrentLine(itemEvent.Row - 1);
                                    // A blank task code means the row has no target. This break
                                    // leaves only the inner column switch, and the outer break
                                    // then ends handling without opening anything.
                                    if (string.IsNullOrEmpty(maintenanceOrderUDF.Tasks.U_TaskCode))
                                    {
                                        break;
                                    }
                                    // OpenMasterDataForm is given the form type to open, the code
                                    // to show and the UDO object type of that master data.
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Task", maintenanceOrderUDF.Tasks.U_TaskCode, ObjectTypes.UDO_M_Task);
                                }
                                break;
                            // Same pattern as TaskCode, but the key is the row's trade code and
                            // the target is the trade master-data form.
                            case "Trade":
                                {
                                    // Each case builds and loads its own UDO instance, so the
                                    // cases share no state and the line position set in one case
                                    // never carries into another.
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    maintenanceOrderUDF.Tasks.SetCurrentLine(itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(maintenanceOrderUDF.Tasks.U_Trade))
                                    {
                                        break;
                                    }
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Trade", maintenanceOrderUDF.Tasks.U_Trade, ObjectTypes.UDO_M_Trade);
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    // Checklist grid: visible rows are turned into UDO line indices by
                    // GetCheckListUdoRowNum instead of by subtracting one, so the grid row and the
                    // data line are not assumed to match.
                    case "CheckMtx":
                        switch (itemEvent.ColUID)
                        {
                            // Opens the template check master data named by the checklist line's
                            // check code.
                            case "CheckCode":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    // The mapped index has to be set before U_CheckCode is read,
                                    // because the Checklists properties return values of the
                                    // current line only.
                                    maintenanceOrderUDF.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(Form, itemEvent.Row));
                                    if (string.IsNullOrEmpty(maintenanceOrderUDF.Checklists.U_CheckCode))
                                    {
                                        break;
                                    }
                                    FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", maintenanceOrderUDF.Checklists.U_CheckCode, ObjectTypes.UDO_M_TemplateCheck);
                                }
                                break;
                            // A meter type only has to be present for this branch to act.
                            case "MeterType":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    maintenanceOrderUDF.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(Form, itemEvent.Row));
                                    if (string.IsNullOrEmpty(maintenanceOrderUDF.Checklists.U_MeterType))
                                    {
                                        break;
                                    }
                                    // The meter type form is dispatched and loaded with no code
                                    // passed to it, so this call selects no particular record.
                                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                                }
                                break;
                            // A meter reading link is allowed only for checkpoints that are meter
                            // readings.
                            case "MeterRead":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    maintenanceOrderUDF.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(Form, itemEvent.Row));
                                    // The row must be of type MeterReading and carry a reading
                                    // document number. Any other type, or a blank number, ends the
                                    // branch.
                                    if (maintenanceOrderUDF.Checklists.U_Type != CheckpointType.MeterReading || string.IsNullOrEmpty(maintenanceOrderUDF.Checklists.U_ReadingDocNo))
                                    {
                                        break;
                                    }
                                    // OpenDocumentForm is used here because the target is a
                                    // document found by its document number, not a master-data
                                    // code.
                                    FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", maintenanceOrderUDF.Checklists.U_ReadingDocNo, ObjectTypes.UDO_D_MeterRead);
                                }
                                break;
                            // Inspection readings follow the opposite rule to MeterRead.
                            case "InspRead":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    maintenanceOrderUDF.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(Form, itemEvent.Row));
                                    // Any checkpoint type other than MeterReading can link to an
                                    // inspection reading, but only if an inspection document
                                    // number is present.
                                    if (maintenanceOrderUDF.Checklists.U_Type == CheckpointType.MeterReading || string.IsNullOrEmpty(maintenanceOrderUDF.Checklists.U_InspectionDocNo))
                                    {
                                        break;
                                    }
                                    FormOpener.OpenDocumentForm("DORBEFEN_InspectionRead", maintenanceOrderUDF.Checklists.U_InspectionDocNo, ObjectTypes.UDO_D_InspectionRead);
                                }
                                break;
                            // As with MeterType, a non-empty findings value only allows the
                            // findings form to open.
                            case "Findings":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    maintenanceOrderUDF.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(Form, itemEvent.Row));
                                    if (string.IsNullOrEmpty(maintenanceOrderUDF.Checklists.U_Findings))
                                    {
                                        break;
                                    }
                                    // The findings form is loaded without the findings value being
                                    // handed to it.
                                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm();
                                }
                                break;
                            // Maintainable item code of the checklist line, opened in the
                            // maintainable item master-data form.
                            case "MICode":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    maintenanceOrderUDF.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(Form, itemEvent.Row));
                                    if (string.IsNullOrEmpty(maintenanceOrderUDF.Checklists.U_MICode))
                                    {
                                        break;
                                    }
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", maintenanceOrderUDF.Checklists.U_MICode, ObjectTypes.UDO_M_MainItem);
                                }
                                break;
                            // Maintenance order template linked from the checklist line.
                            case "TemplateMO":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    maintenanceOrderUDF.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(Form, itemEvent.Row));
                                    if (string.IsNullOrEmpty(maintenanceOrderUDF.Checklists.U_TemplateMO))
                                    {
                                        break;
                                    }
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceOrderUDF.Checklists.U_TemplateMO, ObjectTypes.UDO_M_MaintenanceOrderTemplate);
                                }
                                break;
                            // A checklist line can point to another maintenance order document.
                            case "MODocument":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    maintenanceOrderUDF.Checklists.SetCurrentLine(MaintenanceOrderUITools.GetCheckListUdoRowNum(Form, itemEvent.Row));
                                    if (string.IsNullOrEmpty(maintenanceOrderUDF.Checklists.U_MainOrderDocument))
                                    {
                                        break;
                                    }
                                    // The linked order opens in the same maintenance order form
                                    // type, keyed by its document number.
                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", maintenanceOrderUDF.Checklists.U_MainOrderDocument, ObjectTypes.UDO_D_MaintenanceOrder);
                                }
                                break;
                            // This column is not read through the UDO. Its value comes from the
                            // Checklist data table at zero-based row Row - 1, not from the line
                            // that GetCheckListUdoRowNum maps to.
                            case "PhsMICode":
                                string checkPhsMainItemCode = GetDataTableValue(Form, "Checklist", "PhsMICode", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(checkPhsMainItemCode))
                                {
                                    break;
                                }
                                // Opens the maintainable item form with the value read from the
                                // data table.
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", checkPhsMainItemCode, ObjectTypes.UDO_M_MainItem);
                                break;
                            default:
                                break;
                        }
                        break;
                    // Route grids are backed by form data tables, so keys come from
                    // GetDataTableValue at the zero-based row: grid row 1 reads data table row 0.
                    // No UDO is loaded in these branches.
                    case "RouteTasks":
                        switch (itemEvent.ColUID)
                        {
                            case "TaskCode":
                                // Reads the task code of the pressed route task row.
                                string taskCode = GetDataTableValue(Form, "RouteTasks", "TaskCode", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(taskCode))
                                {
                                    break;
                                }
                                FormOpener.OpenMasterDataForm("DORBEFEN_Task", taskCode, ObjectTypes.UDO_M_Task);
                                break;
                            case "Trade":
                                // Reads the trade code of the same route row. An empty result ends
                                // the branch as in the other cases.
                                string trade = GetDataTableValue(Form, "RouteTasks", "Trade", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(trade))
                                {
                                    break;
                                }
                                FormOpener.OpenMasterDataForm("DORBEFEN_Trade", trade, ObjectTypes.UDO_M_Trade);
                                break;
                            default:
                                break;
                        }
                        break;
                    // Route checkpoints follow the same column rules as the checklist grid, but
                    // all values are read from the RouteCheck data table.
                    case "RouteCheck":
                        switch (itemEvent.ColUID)
                        {
                            case "CheckCode":
                                string tempCheck = GetDataTableValue(Form, "RouteCheck", "CheckCode", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(tempCheck))
                                {
                                    break;
                                }
                                FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", tempCheck, ObjectTypes.UDO_M_TemplateCheck);
                                break;
                            case "MeterType":
                                // Only the presence of a meter type is tested here; the value
                                // itself is not passed to the form that opens.
                                if (string.IsNullOrEmpty(GetDataTableValue(Form, "RouteCheck", "MeterType", itemEvent.Row - 1)))
                                {
                                    break;
                                }
                                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                                break;
                            case "MeterRead":
                                // The type is compared as the raw data table string "MR", while
                                // the checklist branch compares against the CheckpointType enum. A
                                // route meter reading opens only when the type is "MR" and the
                                // reading key is present.
                                if (GetDataTableValue(Form, "RouteCheck", "Type", itemEvent.Row - 1) != "MR")
                                {
                                    break;
                                }
                                // The reading key is read only after the type check passes.
                                string meterRead = GetDataTableValue(Form, "RouteCheck", "MeterRead", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(meterRead))
                                {
                                    break;
                                }
                                FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", meterRead, ObjectTypes.UDO_D_MeterRead);
                                break;
                            case "InspRead":
                                // This is the inverse of MeterRead. Rows of type "MR" never open
                                // an inspection reading, and every other type, including an empty
                                // one, can do so if the key is present.
                                if (GetDataTableValue(Form, "RouteCheck", "Type", itemEvent.Row - 1) == "MR")
                                {
                                    break;
                                }
                                // Inspection reading key of the route checkpoint row.
                                string inspRead = GetDataTableValue(Form, "RouteCheck", "InspRead", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(inspRead))
                                {
                                    break;
                                }
                                FormOpener.OpenDocumentForm("DORBEFEN_InspectionRead", inspRead, ObjectTypes.UDO_D_InspectionRead);
                                break;
                            case "Findings":
                                // Like the checklist Findings case, a non-empty value only decides
                                // whether the findings form opens.
                                if (string.IsNullOrEmpty(GetDataTableValue(Form, "RouteCheck", "Findings", itemEvent.Row - 1)))
                                {
                                    break;
                                }
                                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm();
                                break;
                            case "MICode":
                                // Maintainable item code of the route checkpoint row.
                                string MICode = GetDataTableValue(Form, "RouteCheck", "MICode", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(MICode))
                                {
                                    break;
                                }
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", MICode, ObjectTypes.UDO_M_MainItem);
                                break;
                            case "TemplateMO":
                                // Maintenance order template code of the route checkpoint row.
                                string Template = GetDataTableValue(Form, "RouteCheck", "TemplateMO", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(Template))
                                {
                                    break;
                                }
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", Template, ObjectTypes.UDO_M_MaintenanceOrderTemplate);
                                break;
                            case "PhsMICode":
                                // Physical maintainable item code of the route checkpoint row,
                                // opened in the same maintainable item form as MICode.
                                string PhsMainItemCode = GetDataTableValue(Form, "RouteCheck", "PhsMICode", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(PhsMainItemCode))
                                {
                                    break;
                                }
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", PhsMainItemCode, ObjectTypes.UDO_M_MainItem);
                                break;
                            default:
                                break;
                        }
                        break;
                    // Grid whose rows hold a business object type code in one column and a
                    // document entry in another. This branch reads the cell controls straight from
                    // the matrix and must release every COM object it takes.
                    case "DORBEFEN_MTR7":
                        switch (itemEvent.ColUID)
                        {
                            case "oprEnCol":
                                {
                                    // Each intermediate COM wrapper (items collection, item,
                                    // matrix, columns, column) is kept in its own variable so the
                                    // finally block can release it. Chained calls would leave
                                    // references that nothing could release.
                                    var items = Form.Items;
                                    var matrixItem = items.Item("DORBEFEN_MTR7");
                                    var matrix = matrixItem.Specific as Matrix;
                                    var columns = matrix.Columns;
                                    var column = columns.Item("oprEnCol");
                                    // The column's linked button is kept because the default type
                                    // branch changes it before the client follows the link.
                                    var linkedButton = column.ExtendedObject as LinkedButton;
                                    // GetCellSpecific takes the same one-based row that the event
                                    // reports, so no one is subtracted here, unlike the UDO line
                                    // lookups above.
                                    var typeComboBox = matrix.GetCellSpecific("oprTpCol", itemEvent.Row) as ComboBox;
                                    var entryEditText = matrix.GetCellSpecific("oprEnCol", itemEvent.Row) as EditText;
                                    // Declared outside the try so the finally block can release
                                    // any form an opener returns. It stays null when nothing
                                    // opens.
                                    SAPbouiCOM.Form documentForm = null;
                                    try
                                    {
                                        string BOType = typeComboBox.Value;
                                        string docEntry = entryEditText.Value;
                                        // The two listed type codes are opened directly. For each
                                        // one, bubbling is turned off after the open so the client
                                        // does not also follow its own link. An empty entry for
                                        // either code changes neither bubbling nor the linked
                                        // button.
                                        switch (BOType)
                                        {
                                            // Type code 999000002 is sent to the production order
                                            // document form.
                                            case "999000002":
                                                if (string.IsNullOrEmpty(docEntry))
                                                {
                                                    break;
                                                }
                                                documentForm = FormOpener.OpenDocumentForm("DORBEFEN_24", docEntry, ObjectTypes.UDO_D_ProductionOrder);
                                                SetBubbleEvent(false);
                                                break;
                                            // Type code 999000003 is sent to the management
                                            // document form.
                                            case "999000003":
                                                if (string.IsNullOrEmpty(docEntry))
                                                {
                                                    break;
                                                }
                                                documentForm = FormOpener.OpenDocumentForm("DORBEFEN_53", docEntry, ObjectTypes.UDO_D_CylaLiaManagmentDocument);
                                                SetBubbleEvent(false);
                                                break;
                                            default:
                                                // Any other type is left to the client: the linked
                                                // button is set to no fixed linked object and given
                                                // the row's type code as LinkedObjectType. Bubbling
                                                // stays on, so the client's own link handling runs
                                                // next with that type in place.
                                                linkedButton.LinkedObject = BoLinkedObject.lf_None;
                                                linkedButton.LinkedObjectType = BOType;
                                                break;
                                        }
                                    }
                                    finally
                                    {
                                        // Objects are released from the innermost back to the
                                        // items collection, the reverse of the order in which they
                                        // were taken.
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(documentForm);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(entryEditText);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(typeComboBox);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(linkedButton);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrixItem);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                                    }
                                }
                                break;
                            // Pick entry column: same pairing of type and entry as oprEnCol, read
                            // from the pickTpCol and PiECol cells of the pressed row.
                            case "PiECol":
                                {
                                    var items = Form.Items;
                                    var matrixItem = items.Item("DORBEFEN_MTR7");
                                    var matrix = matrixItem.Specific as Matrix;
                                    var pickTypeComboBox = matrix.GetCellSpecific("pickTpCol", itemEvent.Row) as ComboBox;
                                    var pickEntryEditText = matrix.GetCellSpecific("PiECol", itemEvent.Row) as EditText;
                                    SAPbouiCOM.Form documentForm = null;
                                    try
                                    {
                                        string BOType = pickTypeComboBox.Value;
                                        string docEntry = pickEntryEditText.Value;
                                        // A blank or whitespace-only entry leaves through break,
                                        // which exits the column switch after the finally runs, so
                                        // bubbling stays on.
                                        if (string.IsNullOrWhiteSpace(docEntry))
                                        {
                                            break;
                                        }
                                        // The two known type codes lead to the same forms as in
                                        // oprEnCol. There is no default branch, and the linked
                                        // button is not touched here.
                                        switch (BOType)
                                        {
                                            case "999000003":
                                                documentForm = FormOpener.OpenDocumentForm("DORBEFEN_53", docEntry, ObjectTypes.UDO_D_CylaLiaManagmentDocument);
                                                break;
                                            case "999000002":
                                                documentForm = FormOpener.OpenDocumentForm("DORBEFEN_24", docEntry, ObjectTypes.UDO_D_ProductionOrder);
                                                break;
                                        }
                                        // Reached for every entry that is not blank, so the
                                        // default link is stopped even when the type matches
                                        // neither case and no form opens.
                                        SetBubbleEvent(false);
                                    }
                                    finally
                                    {
                                        // Same release pattern as oprEnCol, for the smaller set of
                                        // objects this branch takes.
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(documentForm);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(pickEntryEditText);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(pickTypeComboBox);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrixItem);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                                    }
                                }
                                break;
                        }
                        break;
                    // Four grids share these columns: DORBEFEN_MTR3 and DORBEFEN_MTR4 are read
                    // with Row - 1, and CurrMat and CurrTools map rows through their helpers. The
                    // inner switch on ItemUID picks the line collection and the row mapping.
                    case "DORBEFEN_MTR3":
                    case "DORBEFEN_MTR4":
                    case "CurrMat":
                    case "CurrTools":
                        switch (itemEvent.ColUID)
                        {
                            // Item link: the row's item code is turned into the key of its item
                            // details master data.
                            case "RevCode":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    string item = "";
                                    // Declared dynamic so any of the four line collections can be
                                    // used through one variable. U_ItemCode is bound at run time,
                                    // so a collection without that member would only throw a
                                    // binder exception when this branch runs.
                                    dynamic line = null;
                                    switch (itemEvent.ItemUID)
                                    {
                                        case "DORBEFEN_MTR3":
                                            maintenanceOrderUDF.Materials.SetCurrentLine(itemEvent.Row - 1);
                                            line = maintenanceOrderUDF.Materials;
                                            break;
                                        case "DORBEFEN_MTR4":
                                            maintenanceOrderUDF.Tools.SetCurrentLine(itemEvent.Row - 1);
                                            line = maintenanceOrderUDF.Tools;
                                            break;
                                        case "CurrMat":
                                            // Route material rows are mapped with
                                            // GetRouteMaterialsUdoRowNum and not with Row - 1.
                                            maintenanceOrderUDF.RouteMaterials.SetCurrentLine(MaintenanceOrderUITools.GetRouteMaterialsUdoRowNum(Form, itemEvent.Row));
                                            line = maintenanceOrderUDF.RouteMaterials;
                                            break;
                                        case "CurrTools":
                                            // Route tool rows have their own mapping helper,
                                            // GetRouteToolsUdoRowNum.
                                            maintenanceOrderUDF.RouteTools.SetCurrentLine(MaintenanceOrderUITools.GetRouteToolsUdoRowNum(Form, itemEvent.Row));
                                            line = maintenanceOrderUDF.RouteTools;
                                            break;
                                    }
                                    // The assignment inside the condition stores the item code
                                    // while testing it, so item is used below only when it is not
                                    // empty.
                                    if (line == null || string.IsNullOrEmpty(item = line.U_ItemCode))
                                    {
                                        break;
                                    }
                                    // An item with no item details record gives an empty ID, and
                                    // then nothing opens.
                                    var Id = PlantMaintenanceTools.GetItemDetailsId(item);
                                    if (string.IsNullOrEmpty(Id))
                                    {
                                        break;
                                    }
                                    FormOpener.OpenMasterDataForm("DORBEFEN_1", Id, ObjectTypes.UDO_M_Item);
                                }
                                break;
                            // Same line selection as RevCode, but the key is the line's
                            // maintainable item code, opened directly without any lookup.
                            case "MICode":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    string ItemMainItemCode = "";
                                    dynamic line = null;
                                    switch (itemEvent.ItemUID)
                                    {
                                        case "DORBEFEN_MTR3":
                                            maintenanceOrderUDF.Materials.SetCurrentLine(itemEvent.Row - 1);
                                            line = maintenanceOrderUDF.Materials;
                                            break;
                                        case "DORBEFEN_MTR4":
                                            maintenanceOrderUDF.Tools.SetCurrentLine(itemEvent.Row - 1);
                                            line = maintenanceOrderUDF.Tools;
                                            break;
                                        case "CurrMat":
                                            maintenanceOrderUDF.RouteMaterials.SetCurrentLine(MaintenanceOrderUITools.GetRouteMaterialsUdoRowNum(Form, itemEvent.Row));
                                            line = maintenanceOrderUDF.RouteMaterials;
                                            break;
                                        case "CurrTools":
                                            maintenanceOrderUDF.RouteTools.SetCurrentLine(MaintenanceOrderUITools.GetRouteToolsUdoRowNum(Form, itemEvent.Row));
                                            line = maintenanceOrderUDF.RouteTools;
                                            break;
                                    }
                                    // U_MICode is also bound at run time through the dynamic line,
                                    // and ItemMainItemCode is assigned as it is tested.
                                    if (line == null || string.IsNullOrEmpty(ItemMainItemCode = line.U_MICode))
                                    {
                                        break;
                                    }
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", ItemMainItemCode, ObjectTypes.UDO_M_MainItem);
                                }
                                break;
                            // Equipment card link: it needs both the item code and the equipment
                            // card of the line.
                            case "EQCard":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    string ItemCode = "", EquipmentCard = "";
                                    dynamic line = null;
                                    switch (itemEvent.ItemUID)
                                    {
                                        case "DORBEFEN_MTR3":
                                            maintenanceOrderUDF.Materials.SetCurrentLine(itemEvent.Row - 1);
                                            line = maintenanceOrderUDF.Materials;
                                            break;
                                        case "DORBEFEN_MTR4":
                                            maintenanceOrderUDF.Tools.SetCurrentLine(itemEvent.Row - 1);
                                            line = maintenanceOrderUDF.Tools;
                                            break;
                                        case "CurrMat":
                                            maintenanceOrderUDF.RouteMaterials.SetCurrentLine(MaintenanceOrderUITools.GetRouteMaterialsUdoRowNum(Form, itemEvent.Row));
                                            line = maintenanceOrderUDF.RouteMaterials;
                                            break;
                                        case "CurrTools":
                                            maintenanceOrderUDF.RouteTools.SetCurrentLine(MaintenanceOrderUITools.GetRouteToolsUdoRowNum(Form, itemEvent.Row));
                                            line = maintenanceOrderUDF.RouteTools;
                                            break;
                                    }
                                    // Short-circuiting means EquipmentCard is read only after a
                                    // non-empty item code is found. If either value is blank, the
                                    // branch ends.
                                    if (line == null || string.IsNullOrEmpty(ItemCode = line.U_ItemCode) || string.IsNullOrEmpty(EquipmentCard = line.U_EquipmentCard))
                                    {
                                        break;
                                    }
                                    // The pair of item and equipment card is resolved to the
                                    // equipment card key. An empty result means no card was found.
                                    var equipmentCardId = MaintainableItemUITools.GetEquipmentCardId(ItemCode, EquipmentCard);
                                    if (string.IsNullOrEmpty(equipmentCardId))
                                    {
                                        break;
                                    }
                                    // The standard install base form is opened through the
                                    // application object with the resolved key, not through
                                    // FormOpener.
                                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_InstallBase, "", equipmentCardId);
                                }
                                break;
                        }
                        break;
                    // Route maintenance orders grid, read with Row - 1. Its empty-key checks use
                    // return instead of break, with the same effect, because nothing follows the
                    // switch and the outer finally still releases the form.
                    case "DORBEFEN_MTR8":
                        switch (itemEvent.ColUID)
                        {
                            // Template code of the route maintenance order line, opened as
                            // maintenance order template master data.
                            case "TemplCode":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    maintenanceOrderUDF.RouteMaintenanceOrders.SetCurrentLine(itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(maintenanceOrderUDF.RouteMaintenanceOrders.U_Code))
                                    {
                                        return;
                                    }
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", maintenanceOrderUDF.RouteMaintenanceOrders.U_Code, ObjectTypes.UDO_M_MaintenanceOrderTemplate);
                                }
                                break;
                            // Maintainable item code of the route maintenance order line.
                            case "MICode":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    maintenanceOrderUDF.RouteMaintenanceOrders.SetCurrentLine(itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(maintenanceOrderUDF.RouteMaintenanceOrders.U_MICode))
                                    {
                                        return;
                                    }
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", maintenanceOrderUDF.RouteMaintenanceOrders.U_MICode, ObjectTypes.UDO_M_MainItem);
                                }
                                break;
                            // Opens the maintenance order document that the route line refers to,
                            // keyed by its document number.
                            case "MODoc":
                                {
                                    IMaintenanceOrder maintenanceOrderUDF = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_D_MaintenanceOrder);
                                    maintenanceOrderUDF.LoadFromForm(Form);
                                    maintenanceOrderUDF.RouteMaintenanceOrders.SetCurrentLine(itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(maintenanceOrderUDF.RouteMaintenanceOrders.U_MO))
                                    {
                                        return;
                                    }
                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", maintenanceOrderUDF.RouteMaintenanceOrders.U_MO, ObjectTypes.UDO_D_MaintenanceOrder);
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                }
            }
            finally
            {
                // Releases the reference taken from itemEvent.CurrentForm after every branch,
                // including the return exits in DORBEFEN_MTR8 and any exception.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }
    }
}
