/*
 * Opens the linked master-data or document form when the user presses a link arrow in one of the
 * schedule form's matrices, during the before-phase of the event. The outer switch picks the
 * matrix by ItemUID and the inner switch picks the column. Each case gets the clicked row's value
 * in one of two ways: it fills an ISchedule document from the form and moves one of its line
 * collections to that row, or it reads a cell of a form data table through GetDataTableValue. An
 * empty string, or a document entry of zero, returns without opening anything; otherwise
 * FormOpener, FormDispatcher or the application's OpenForm shows the target. The form's COM
 * reference is released in the finally block on every path.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    partial class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Overrides the base ApplicationItemEvent hook for matrix link presses. The matrix UID and
        /// column UID together decide what opens. A matrix or column not listed below does nothing
        /// except release the form.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is taken from the event so it can be read by LoadFromForm and
            // GetDataTableValue. It is released in the finally block below, so it must not be used
            // after this method returns.
            Form form = itemEvent.CurrentForm;
            // The try/finally exists so the release also runs on each early return below, and when
            // any call throws. There is no catch, so exceptions still reach the caller after the
            // release.
            try
            {
                // Outer dispatch on the matrix that raised the event. Cases end with break, so an
                // unknown matrix UID simply falls out to the finally block.
                switch (itemEvent.ItemUID)
                {
                    // Rows of this matrix map to the schedule's ServicedMIs lines.
                    case "DORBEFEN_PMS1":
                        switch (itemEvent.ColUID)
                        {
                            case "MICode":
                                {
                                    // A schedule document is created with an empty first argument
                                    // and the schedule object type. It is then filled from the
                                    // form, not from a saved record, so the row values come from
                                    // the open form.
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);
                                    // The document must be loaded before SetCurrentLine, otherwise
                                    // there are no lines to position on.
                                    newItem.LoadFromForm(form);
                                    // Matrix rows are 1-based while the line collection is
                                    // 0-based. Clicking the first row gives Row 1, which selects
                                    // line index 0.
                                    newItem.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                    // Without a main item code on the row there is nothing to
                                    // open, so the handler returns. The finally block still
                                    // releases the form.
                                    if (string.IsNullOrEmpty(newItem.ServicedMIs.U_MICode))
                                        return;

                                    /* 201 - Main Item */
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", newItem.ServicedMIs.U_MICode, ObjectTypes.MainItem);

                                }
                                break;
                            // The MI and MO class columns share one block. The ternary below picks
                            // U_MIClassCode for "MIClass" and U_MOClassCode for "MOClass".
                            case "MIClass":
                            case "MOClass":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);

                                    newItem.LoadFromForm(form);
                                    newItem.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(itemEvent.ColUID == "MIClass" ? newItem.ServicedMIs.U_MIClassCode : newItem.ServicedMIs.U_MOClassCode))
                                        return;
                                    // Only the named form is dispatched and loaded. The class code
                                    // is used here only to decide whether to open anything, and is
                                    // not passed to the dispatcher.
                                    FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                }
                                break;
                            // Same shape as the class case: "MICategory" checks U_MICategoryCode,
                            // and "MOCategory" checks U_MOCategoryCode.
                            case "MICategory":
                            case "MOCategory":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);

                                    newItem.LoadFromForm(form);
                                    newItem.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(itemEvent.ColUID == "MICategory" ? newItem.ServicedMIs.U_MICategoryCode : newItem.ServicedMIs.U_MOCategoryCode))
                                        return;
                                    FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();
                                }
                                break;
                            // The EM type value only gates the call. The EM type form is loaded
                            // without a key.
                            case "EMType":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);

                                    newItem.LoadFromForm(form);
                                    newItem.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(newItem.ServicedMIs.U_EMType))
                                        return;
                                    FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                                }
                                break;
                            // The row's template code is the key passed to the maintenance order
                            // template master-data form.
                            case "TempMO":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);
                                    newItem.LoadFromForm(form);
                                    newItem.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(newItem.ServicedMIs.U_MOTemplate))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", newItem.ServicedMIs.U_MOTemplate, ObjectTypes.MainOrder_Template);
                                }
                                break;
                            // The last order is stored as an integer document entry rather than a
                            // string, so "absent" is tested as zero instead of an empty string.
                            case "LastDocNo":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);

                                    newItem.LoadFromForm(form);
                                    newItem.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                    // If the row holds U_LastMODocEntry 57, the order document
                                    // form is opened with the key "57".
                                    int documentEntry = newItem.ServicedMIs.U_LastMODocEntry;
                                    if (documentEntry == 0)
                                        return;
                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", documentEntry.ToString(), ObjectTypes.MainOrder_Document);
                                }
                                break;
                            case "MRDocNum":
                            case "MRSvDocNum":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);

                                    newItem.LoadFromForm(form);
                                    newItem.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                    // "MRDocNum" reads U_MeterReading and "MRSvDocNum" reads
                                    // U_LastServiceEndMeterReading. Both feed the same
                                    // meter-reading document form.
                                    int _documentEntry = itemEvent.ColUID == "MRDocNum" ? newItem.ServicedMIs.U_MeterReading : newItem.ServicedMIs.U_LastServiceEndMeterReading;
                                    // Any value of zero or below counts as no reading, so a
                                    // negative entry also opens nothing.
                                    if (_documentEntry <= 0)
                                        return;
                                    FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", _documentEntry.ToString(), ObjectTypes.MeterReadings);
                                }
                                break;
                        }
                        break;
                    // Rows of this matrix map to the schedule's Tasks lines. The task code and the
                    // trade code each open their own master-data form.
                    case "DORBEFEN_PMS2":
                        switch (itemEvent.ColUID)
                        {
                            case "TaskCode":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);

                                    newItem.LoadFromForm(form);
                                    newItem.Tasks.SetCurrentLine(itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(newItem.Tasks.U_TaskCode))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Task", newItem.Tasks.U_TaskCode, ObjectTypes.Tasks);
                                }
                                break;
                            case "Trade":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);

                                    newItem.LoadFromForm(form);
                                    newItem.Tasks.SetCurrentLine(itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(newItem.Tasks.U_Trade))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Trade", newItem.Tasks.U_Trade, ObjectTypes.Trades);
                                }
                                break;
                        }
                        break;
                    // In the checklist matrix the values are read from the "Checklist" data table
                    // column with the same name as the clicked column, not from a line collection.
                    // The row index is again shifted to 0-based.
                    case "CheckMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "CheckCode":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);
                                    newItem.LoadFromForm(form);

                                    // GetDataTableValue takes the form, the data table UID, the
                                    // column UID and a 0-based row. Its string result is tested
                                    // for null or empty before use.
                                    string dtValue = GetDataTableValue(form, "Checklist", "CheckCode", itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(dtValue))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", dtValue, ObjectTypes.CheckTemplates);
                                }
                                break;
                            case "MeterType":
                                {

                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);

                                    newItem.LoadFromForm(form);
                                    // The meter type value is only used to decide whether to load
                                    // the EM type form, which receives no key.
                                    if (string.IsNullOrEmpty(GetDataTableValue(form, "Checklist", "MeterType", itemEvent.Row - 1)))
                                        return;
                                    FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                                }
                                break;
                            case "Findings":
                                {

                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);

                                    newItem.LoadFromForm(form);
                                    // The findings value gates loading the findings form, which is
                                    // opened without a key.
                                    if (string.IsNullOrEmpty(GetDataTableValue(form, "Checklist", "Findings", itemEvent.Row - 1)))
                                        return;
                                    FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm();
                                }
                                break;
                            case "MICode":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);
                                    newItem.LoadFromForm(form);

                                    // The main item code from the checklist row becomes the key of
                                    // the main item master-data form, as in the ServicedMIs case.
                                    string dtValue = GetDataTableValue(form, "Checklist", "MICode", itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(dtValue))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", dtValue, ObjectTypes.MainItem);
                                }
                                break;
                        }
                        break;
                    // Rows of this matrix map to the schedule's Materials lines.
                    case "DORBEFEN_PMS9":
                        switch (itemEvent.ColUID)
                        {
                            case "RevCode":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);

                                    newItem.LoadFromForm(form);
                                    newItem.Materials.SetCurrentLine(itemEvent.Row - 1);
                                    // The revision code is checked only to decide whether to go
                                    // on. The lookup below uses the row's item code, not the
                                    // revision code.
                                    if (string.IsNullOrEmpty(newItem.Materials.U_RevisionCode))
                                        return;
                                    // GetItemDetailsId turns the item code into the key of an item
                                    // details record. An empty result stops the handler, so no
                                    // form opens for an item without one.
                                    string idForm = PlantMaintenanceTools.GetItemDetailsId(newItem.Materials.U_ItemCode);

                                    if (string.IsNullOrEmpty(idForm))
                                        return;

                                    FormOpener.OpenMasterDataForm("DORBEFEN_1", idForm, ObjectTypes.ItemDetails);

                                }
                                break;
                            // The UoM column opens the platform's own unit-of-measure form rather
                            // than a custom form.
                            case "UoM":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);

                                    newItem.LoadFromForm(form);
                                    newItem.Materials.SetCurrentLine(itemEvent.Row - 1);
                                    // GetUnitOfMeasureId converts the row's U_UoM value into the
                                    // key that OpenForm expects. An empty id stops the handler.
                                    string _uoMId = GetUnitOfMeasureId(newItem.Materials.U_UoM);
                                    if (string.IsNullOrEmpty(_uoMId))
                                        return;
                                    // OpenForm is called with the built-in unit-of-measure form
                                    // type, an empty second argument and the looked-up id.
                                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_UnitOfMeasure, "", _uoMId);

                                }
                                break;
                        }
                        break;
                    // Rows of this matrix map to the schedule's Tools lines.
                    case "CT_PFPMS10":
                        switch (itemEvent.ColUID)
                        {
                            case "MICode":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);
                                    newItem.LoadFromForm(form);

                                    newItem.Tools.SetCurrentLine(itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(newItem.Tools.U_MICode))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", newItem.Tools.U_MICode, ObjectTypes.MainItem);
                                }
                                break;
                            case "MO":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);

                                    newItem.LoadFromForm(form);
                                    newItem.Tools.SetCurrentLine(itemEvent.Row - 1);

                                    if (string.IsNullOrEmpty(newItem.Tools.U_MO))
                                        return;
                                    // Here U_MO is already a string, so it is passed to the order
                                    // document form unchanged. The LastDocNo case has to convert
                                    // an integer first.
                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", newItem.Tools.U_MO, ObjectTypes.MainOrder_Document);
                                }
                                break;
                        }
                        break;
                    // Rows of this matrix map to the schedule's RouteTemplates lines. They cover
                    // the template code, the main item code and the parent order.
                    case "DORBEFEN_PMS4":
                        switch (itemEvent.ColUID)
                        {
                            case "TempCode":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);
                                    newItem.LoadFromForm(form);
                                    newItem.RouteTemplates.SetCurrentLine(itemEvent.Row - 1);

                                    if (string.IsNullOrEmpty(newItem.RouteTemplates.U_TemplateCode))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", newItem.RouteTemplates.U_TemplateCode, ObjectTypes.MainOrder_Template);
                                }
                                break;
                            case "MICode":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);
                                    newItem.LoadFromForm(form);
                                    newItem.RouteTemplates.SetCurrentLine(itemEvent.Row - 1);


                                    if (string.IsNullOrEmpty(newItem.RouteTemplates.U_MICode))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", newItem.RouteTemplates.U_MICode, ObjectTypes.MainItem);
                                }
                                break;
                            case "ParentMO":
                                {
                                    ISchedule newItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MP_Schedule);
                                    newItem.LoadFromForm(form);
                                    newItem.RouteTemplates.SetCurrentLine(itemEvent.Row - 1);

                                    if (string.IsNullOrEmpty(newItem.RouteTemplates.U_ParentMO))
                                        return;
                                    // The parent order value is a string key for the maintenance
                                    // order document form. An empty value opens nothing.
                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", newItem.RouteTemplates.U_ParentMO, ObjectTypes.MainOrder_Document);
                                }
                                break;
                        }
                        break;
                    // The route task matrices create no schedule document. Every value comes
                    // straight from the "RouteTasks" data table at the 0-based row.
                    case "RouteTasks":
                        switch (itemEvent.ColUID)
                        {
                            case "TaskCode":
                                {
                                    string dtValue = GetDataTableValue(form, "RouteTasks", "TaskCode", itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(dtValue))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Task", dtValue, ObjectTypes.Tasks);
                                }
                                break;
                            case "Trade":
                                {
                                    string dtValue = GetDataTableValue(form, "RouteTasks", "Trade", itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(dtValue))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_Trade", dtValue, ObjectTypes.Trades);
                                }
                                break;
                        }
                        break;
                    // Route checklist links mirror the CheckMtx cases but read the "RouteCheck"
                    // data table, again without creating a schedule document.
                    case "RouteCheck":
                        switch (itemEvent.ColUID)
                        {
                            case "CheckCode":
                                {

                                    string dtValue = GetDataTableValue(form, "RouteCheck", "CheckCode", itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(dtValue))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", dtValue, ObjectTypes.CheckTemplates);
                                }
                                break;
                            case "MeterType":
                                {

                                    if (string.IsNullOrEmpty(GetDataTableValue(form, "RouteCheck", "MeterType", itemEvent.Row - 1)))
                                        return;
                                    FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                                }
                                break;
                            case "Findings":
                                {

                                    if (string.IsNullOrEmpty(GetDataTableValue(form, "RouteCheck", "Findings", itemEvent.Row - 1)))
                                        return;
                                    FormDispatcher.Dispatch("DORBEFEN_InsFind").LoadForm();
                                }
                                break;
                            case "MICode":
                                {
                                    string dtValue = GetDataTableValue(form, "RouteCheck", "MICode", itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(dtValue))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", dtValue, ObjectTypes.MainItem);
                                }
                                break;
                        }
                        break;
                    // Only the revision code column of the current materials matrix is a link.
                    // Unlike the Materials case, no revision value is checked first.
                    case "CurrMat":
                        switch(itemEvent.ColUID)
                        {
                            case "RevCode":
                                {

                                    // The value read is the row's "ItemCode" cell, not the clicked
                                    // "RevCode" cell, because GetItemDetailsId needs an item code.
                                    // For example, an item code on the row leads to its item
                                    // details id, which opens the item details master-data form.
                                    string dtValue = GetDataTableValue(form, "CurrMat", "ItemCode", itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(dtValue))
                                        return;
                                    string _id = PlantMaintenanceTools.GetItemDetailsId(dtValue);
                                    if (string.IsNullOrEmpty(_id))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_1", _id, ObjectTypes.ItemDetails);
                                }
                                break;
                        }
                        break;
                    // Current tools rows take both the main item code and the order key from the
                    // "CurrTools" data table. Each value opens its own form if it is not empty.
                    case "CurrTools":
                        switch (itemEvent.ColUID)
                        {
                            case "MICode":
                                {
                                    string dtValue = GetDataTableValue(form, "CurrTools", "MICode", itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(dtValue))
                                        return;
                                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", dtValue, ObjectTypes.MainItem);
                                }
                                break;
                            case "MO":
                                {
                                    string dtValue = GetDataTableValue(form, "CurrTools", "MO", itemEvent.Row - 1);
                                    if (string.IsNullOrEmpty(dtValue))
                                        return;
                                    FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", dtValue, ObjectTypes.MainOrder_Document);
                                }
                                break;
                        }
                        break;

                }
            }
            finally
            {
                // Releases the form's COM reference obtained from the event. This runs after every
                // case, including each early return and any exception.
                Memory.ReleaseComObject(form);
            }

        }

    }
}
