/*
 * Opens the related master data or document form when a link arrow is pressed in one of the plant
 * maintenance schedule form's matrices. Matrix UID and column UID pick the case. For matrices
 * backed by the schedule document, such as serviced items, tasks, materials, tools and route
 * templates, each case builds a new schedule bean, fills it from the form and moves the matching
 * child collection to the clicked line before reading the linked code. The checklist and
 * route-planning matrices instead read the value from a form data table through GetDataTableValue.
 * An empty code or a non-positive entry opens nothing, and the form COM object is released in a
 * finally block on every path.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    [EnableEvent("DORBEFEN_PMSchedule")]
    internal partial class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs on the "before" stage of a matrix link press. It reads the clicked matrix
        /// (ItemUID), column (ColUID) and 1-based Row from itemEvent. Although itemEvent is passed
        /// by ref, it is only read here and never reassigned.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Kept in a local so the finally block can release this same COM reference, whichever
            // branch runs or returns early.
            var sform = itemEvent.CurrentForm;
            try
            {
                // Declared once above the switch because all switch sections share one scope in
                // C#. Declaring them inside several case sections would cause name conflicts, so
                // each case assigns them instead.
                ISchedule docBean;
                string pID;

                // Any matrix UID or column UID not listed below falls out of the switch without
                // opening anything; only the finally block runs.
                switch (itemEvent.ItemUID)
                {
                    case "DORBEFEN_PMS1":
                        switch (itemEvent.ColUID)
                        {
                            case "MICode":
                                // The empty first argument creates a bean without loading a stored
                                // record. LoadFromForm then fills it from the form, so the values
                                // read reflect what the form currently shows.
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                // Matrix rows are 1-based and bean lines are 0-based. For example,
                                // a click on matrix row 3 positions ServicedMIs on line index 2.
                                docBean.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);

                                // A row with no item code opens nothing. The item code is passed
                                // as the master data key, and the false argument is passed
                                // unchanged to OpenMasterDataForm.
                                if (!string.IsNullOrEmpty(docBean.ServicedMIs.U_MICode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem",
                                        docBean.ServicedMIs.U_MICode,
                                        ObjectTypes.MainItem, false);
                                break;

                            case "MIClass":
                            case "MOClass":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                docBean.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);

                                // The two class columns share one case, and ColUID decides which
                                // field is read. "MIClass" reads the item class code; otherwise
                                // the order class code is read.
                                var classCode = itemEvent.ColUID == "MIClass"
                                    ? docBean.ServicedMIs.U_MIClassCode
                                    : docBean.ServicedMIs.U_MOClassCode;
                                // The class code only decides whether the form opens. LoadForm
                                // receives null, so the code itself is not passed to the opened
                                // form.
                                if (!string.IsNullOrEmpty(classCode)) FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm(null);
                                break;

                            case "MICategory":
                            case "MOCategory":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                docBean.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);

                                // Same selection as for classes. "MICategory" reads the item
                                // category code, and "MOCategory" reads the order category code.
                                var categoryCode = itemEvent.ColUID == "MICategory"
                                    ? docBean.ServicedMIs.U_MICategoryCode
                                    : docBean.ServicedMIs.U_MOCategoryCode;
                                // As with classes, the category code only gates opening the form
                                // and is not handed to it.
                                if (!string.IsNullOrEmpty(categoryCode)) FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm(null);
                                break;

                            case "EMType":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                docBean.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);

                                // The EMType value only gates the dispatch; the opened form gets
                                // null.
                                if (!string.IsNullOrEmpty(docBean.ServicedMIs.U_EMType)) FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm(null);
                                break;

                            case "TempMO":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                docBean.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);

                                // The template code is used as the key of the order template
                                // master data form.
                                if (!string.IsNullOrEmpty(docBean.ServicedMIs.U_MOTemplate))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp",
                                        docBean.ServicedMIs.U_MOTemplate, ObjectTypes.MOTemplate, false);
                                break;

                            case "LastDocNo":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                docBean.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);

                                // The last order reference is numeric, and 0 means there is none.
                                // A value such as 125 is passed as the string "125" because
                                // OpenDocumentForm takes a string key.
                                var DocEntry = docBean.ServicedMIs.U_LastMODocEntry;
                                if (DocEntry != 0)
                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", DocEntry.ToString(), ObjectTypes.MainOrders);
                                break;

                            case "MRDocNum":
                            case "MRSvDocNum":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                docBean.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                // "MRDocNum" reads the current meter reading entry; "MRSvDocNum"
                                // reads the meter reading that ended the last service. Both are
                                // integers.
                                int newDocEntry = (itemEvent.ColUID == "MRDocNum") ? docBean.ServicedMIs.U_MeterReading : docBean.ServicedMIs.U_LastServiceEndMeterReading;
                                // Only positive entries open the meter reading document, so both
                                // zero and negative values are skipped.
                                if (newDocEntry > 0)
                                    FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", newDocEntry.ToString(), ObjectTypes.MeterReadings);
                                break;
                        }
                        break;

                    case "DORBEFEN_PMS2":
                        switch (itemEvent.ColUID)
                        {
                            case "TaskCode":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                // The Tasks collection, not ServicedMIs, is positioned here,
                                // because this matrix shows the schedule's task lines.
                                docBean.Tasks.SetCurrentLine(itemEvent.Row - 1);

                                if (!string.IsNullOrEmpty(docBean.Tasks.U_TaskCode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Task",
                                        docBean.Tasks.U_TaskCode, ObjectTypes.Task, false);
                                break;

                            case "Trade":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                docBean.Tasks.SetCurrentLine(itemEvent.Row - 1);

                                // The trade code is used as the key of the trade master data form.
                                if (!string.IsNullOrEmpty(docBean.Tasks.U_Trade))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Trade",
                                        docBean.Tasks.U_Trade, ObjectTypes.Trade, false);
                                break;
                        }
                        break;

                    case "CheckMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "CheckCode":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);

                                // In the checklist matrix the value comes from the form's
                                // "Checklist" data table, at row Row - 1, and not from the bean
                                // loaded above.
                                pID = GetDataTableValue(sform, "Checklist", "CheckCode", itemEvent.Row - 1);
                                // Returning inside the try block still runs the finally block, so
                                // the form reference is released on this path too.
                                if (string.IsNullOrEmpty(pID)) return;

                                FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", pID, ObjectTypes.TempCheck, false);
                                break;

                            case "MeterType":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);

                                // The meter type only gates the dispatch below, and the opened
                                // form receives null.
                                var meterType = GetDataTableValue(sform, "Checklist", "MeterType", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(meterType)) return;

                                FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm(null);
                                break;

                            case "Findings":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);

                                // The findings value is read only to decide whether to dispatch
                                // the findings form; it is not passed on.
                                var findings = GetDataTableValue(sform, "Checklist", "Findings", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(findings)) return;

                                FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm(null);
                                break;

                            case "MICode":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);

                                // The item code in the checklist row is the key for the main item
                                // master data form.
                                pID = GetDataTableValue(sform, "Checklist", "MICode", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(pID)) return;

                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", pID, ObjectTypes.MainItem, false);
                                break;
                        }
                        break;

                    case "DORBEFEN_PMS9":
                        switch (itemEvent.ColUID)
                        {
                            case "RevCode":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                // The Materials collection is positioned on the clicked line so
                                // that both the revision code and the item code below come from
                                // the same row.
                                docBean.Materials.SetCurrentLine(itemEvent.Row - 1);

                                // A revision code must be present, but the form is keyed by the
                                // item details ID found from the row's item code, not by the
                                // revision code.
                                if (!string.IsNullOrEmpty(docBean.Materials.U_RevisionCode))
                                {
                                    // If no item details ID is found for the item code, the result
                                    // is empty and nothing opens.
                                    var rvId = PlantMaintenanceTools.GetItemDetailsId(docBean.Materials.U_ItemCode);

                                    if (!string.IsNullOrEmpty(rvId))
                                        FormOpener.OpenMasterDataForm("DORBEFEN_1", rvId, ObjectTypes.ItemDetails, false);
                                }
                                break;

                            case "UoM":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                docBean.Materials.SetCurrentLine(itemEvent.Row - 1);

                                // The row's unit of measure code is turned into an ID by
                                // GetUnitOfMeasureId, and an empty result means no form is opened.
                                var id = GetUnitOfMeasureId(docBean.Materials.U_UoM);
                                // This opens the built-in unit of measurement form through the
                                // application object, using the found ID as the record key with an
                                // empty form UID.
                                if (!string.IsNullOrEmpty(id))
                                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_UnitOfMeasurement, "", id);
                                break;
                        }
                        break;

                    case "CT_PFPMS10":
                        switch (itemEvent.ColUID)
                        {
                            case "MICode":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                // The Tools collection is positioned on the clicked line before
                                // its item code or order reference is read.
                                docBean.Tools.SetCurrentLine(itemEvent.Row - 1);

                                if (!string.IsNullOrEmpty(docBean.Tools.U_MICode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem",
                                        docBean.Tools.U_MICode,
                                        ObjectTypes.MainItem, false);
                                break;

                            case "MO":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                docBean.Tools.SetCurrentLine(itemEvent.Row - 1);

                                // Unlike the numeric last-order field, U_MO is already a string
                                // and is passed as the document key without conversion.
                                if (!string.IsNullOrEmpty(docBean.Tools.U_MO))
                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd",
                                        docBean.Tools.U_MO,
                                        ObjectTypes.MainOrders);
                                break;
                        }
                        break;

                    case "DORBEFEN_PMS4":
                        switch (itemEvent.ColUID)
                        {
                            case "TempCode":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                // The RouteTemplates collection is positioned on the clicked line.
                                // All three columns of this matrix read from that same line.
                                docBean.RouteTemplates.SetCurrentLine(itemEvent.Row - 1);

                                if (!string.IsNullOrEmpty(docBean.RouteTemplates.U_TemplateCode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp",
                                        docBean.RouteTemplates.U_TemplateCode, ObjectTypes.MOTemplate, false);
                                break;

                            case "MICode":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                docBean.RouteTemplates.SetCurrentLine(itemEvent.Row - 1);

                                if (!string.IsNullOrEmpty(docBean.RouteTemplates.U_MICode))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem",
                                        docBean.RouteTemplates.U_MICode,
                                        ObjectTypes.MainItem, false);
                                break;

                            case "ParentMO":
                                docBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMaintSchedule);
                                (docBean as UIUDOBean).LoadFromForm(sform);
                                docBean.RouteTemplates.SetCurrentLine(itemEvent.Row - 1);

                                // The parent order reference is passed as a string key to the
                                // maintenance order document form.
                                if (!string.IsNullOrEmpty(docBean.RouteTemplates.U_ParentMO))
                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd",
                                        docBean.RouteTemplates.U_ParentMO,
                                        ObjectTypes.MainOrders);
                                break;
                        }
                        break;

                    #region Route Planning 
                    // The route-planning matrices build no schedule bean. Each value is read
                    // directly from the data table with the same name as the matrix, at row Row -
                    // 1.
                    case "RouteTasks":
                        switch (itemEvent.ColUID)
                        {
                            case "TaskCode":
                                pID = GetDataTableValue(sform, "RouteTasks", "TaskCode", itemEvent.Row - 1);

                                // Unlike the checklist cases, an empty task code here simply
                                // breaks out of the switch instead of returning. Both paths reach
                                // the finally block.
                                if (!string.IsNullOrEmpty(pID))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Task", pID, ObjectTypes.Task, false);
                                break;

                            case "Trade":
                                pID = GetDataTableValue(sform, "RouteTasks", "Trade", itemEvent.Row - 1);

                                if (!string.IsNullOrEmpty(pID))
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Trade", pID, ObjectTypes.Trade, false);
                                break;
                        }
                        break;

                    case "RouteCheck":
                        switch (itemEvent.ColUID)
                        {
                            case "CheckCode":
                                pID = GetDataTableValue(sform, "RouteCheck", "CheckCode", itemEvent.Row - 1);
                                // An empty check code returns early, and the finally block still
                                // releases the form.
                                if (string.IsNullOrEmpty(pID)) return;

                                FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", pID, ObjectTypes.TempCheck, false);
                                break;

                            case "MeterType":
                                var metType = GetDataTableValue(sform, "RouteCheck", "MeterType", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(metType)) return;

                                // The meter type only decides whether the form opens, and LoadForm
                                // receives null.
                                FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm(null);
                                break;

                            case "Findings":
                                var outstanding = GetDataTableValue(sform, "RouteCheck", "Findings", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(outstanding)) return;

                                // The findings value only gates the dispatch and is not handed to
                                // the findings form.
                                FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm(null);
                                break;

                            case "MICode":
                                pID = GetDataTableValue(sform, "RouteCheck", "MICode", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(pID)) return;

                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", pID, ObjectTypes.MainItem, false);
                                break;
                        }
                        break;

                    case "CurrMat":
                        // Only the revision code column of this matrix is handled; clicks on any
                        // other column return straight away.
                        if (itemEvent.ColUID != "RevCode") return;

                        // The item code is read from the "ItemCode" column of the same row, not
                        // from the clicked revision code cell. The item details ID is then looked
                        // up from that item code.
                        string itemCode = GetDataTableValue(sform, "CurrMat", "ItemCode", itemEvent.Row - 1);
                        if (string.IsNullOrEmpty(itemCode)) return;

                        var rvCode = PlantMaintenanceTools.GetItemDetailsId(itemCode);

                        // An empty lookup result opens nothing, which matches the materials case
                        // of the schedule document above.
                        if (!string.IsNullOrEmpty(rvCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_1", rvCode, ObjectTypes.ItemDetails, false);
                        break;

                    case "CurrTools":
                        switch (itemEvent.ColUID)
                        {
                            case "MICode":
                                pID = GetDataTableValue(sform, "CurrTools", "MICode", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(pID)) return;

                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", pID, ObjectTypes.MainItem, false);
                                break;

                            case "MO":
                                // The order reference is read as a string and passed unchanged as
                                // the maintenance order document key.
                                pID = GetDataTableValue(sform, "CurrTools", "MO", itemEvent.Row - 1);
                                if (string.IsNullOrEmpty(pID)) return;

                                FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", pID, ObjectTypes.MainOrders);
                                break;
                        }
                        break;
                    #endregion
                }
            }
            finally
            {
                // Releases the form COM reference taken at the start. Every branch, break and
                // early return passes through here.
                Memory.ReleaseComObject(sform);
            }
        }
    }
}
