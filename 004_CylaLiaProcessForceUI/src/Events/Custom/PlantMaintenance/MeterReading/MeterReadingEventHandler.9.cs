/*
 * Drives the meter reading form (form type "DORBEFEN_MeterRead") by reacting to its item events.
 * Most handlers follow one pattern: build a meter reading document through UdoFactoryClass, fill
 * it from the form with LoadFromForm, change or recompute fields, and write it back with
 * LoadToForm. An edited form in OK mode is then switched to Update mode so the change must be
 * saved. Choose-from-list events work in two steps: before a list opens, it is narrowed to codes
 * that fit the fields already filled, and after a pick, the first selected row is copied into the
 * document. The add, propagate, close and cancel paths write to the database, cancel the default
 * event, and on success reopen the saved record, close the current form and refresh the linked
 * maintenance order form. COM objects taken from the form are released in finally blocks once each
 * handler finishes.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReading;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// The attribute and HandleEvent carry the same form type string, and HandleEvent is what
    /// limits this handler to forms whose FormTypeEx is "DORBEFEN_MeterRead".
    /// </summary>
    [EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills ItemsToValidate, the item UIDs that OnValidateAfter reacts to. Only "ValueTbx"
        /// triggers extra recalculation there. A change to any of the others just round-trips the
        /// document through the form.
        /// </summary>
        public MeterReadingEventHandler()
        {
            ItemsToValidate = new List<string>(1);
            ItemsToValidate.Add("SeriesCmb");
            ItemsToValidate.Add("MiCodeTbx");
            ItemsToValidate.Add("ValueTbx");
            ItemsToValidate.Add("DORBEFEN_MRD1");
        }

        /// <summary>
        /// Runs before a choose-from-list opens and sets its conditions so that only codes
        /// consistent with the current document appear. When a query returns no rows, the event is
        /// cancelled with SetBubbleEvent(false) and a translated status-bar message is shown, so
        /// the user does not get an empty or unfiltered list.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            ChooseFromListCollection cflCollection = form.ChooseFromLists;
            try
            {
                // The document is only read here to get the current field values. It is never
                // written back to the form in this handler.
                IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                document.LoadFromForm(form);

                // A list UID not named in this switch opens with whatever conditions it already
                // has.
                switch (cflEvent.ChooseFromListUID)
                {
                    case "CFLMICodes":
                        // Only this case records the list UID in the inherited DataSelectorType
                        // property.
                        DataSelectorType = cflEvent.ChooseFromListUID;
                        var cFLMICodes = cflCollection.Item(cflEvent.ChooseFromListUID);
                        try
                        {
                        // With a physical MI code set, only MI codes linked to it are offered.
                        // Without one, the list falls back to the GetMiCodesNotInterhited query.
                        if (!String.IsNullOrEmpty(document.U_PhysicalMICode))
                        {
                            var conditionsCodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetMiCodesWithSpecifiedPhysicalMi, document.U_PhysicalMICode, true);
                            if (conditionsCodes.Count == 0)
                            {
                                this.SetBubbleEvent(false);
                                StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMiCodesAvailableForSelectedPhysicalMi", document.U_PhysicalMICode);
                                // This break inside the try leaves the switch case, and the
                                // finally below still releases the list object before control
                                // moves on.
                                break;
                            }
                            // The rows returned by the query become the list's conditions, matched
                            // against the "Code" column.
                            cFLMICodes.SetConditions(PlantMaintenanceTools.GetConditions(conditionsCodes, "Code"));
                        }
                        else
                        {
                            var conditions = PlantMaintenanceTools.GetData(MeterReadingResources.GetMiCodesNotInterhited, true);
                            if (conditions.Count == 0)
                            {
                                this.SetBubbleEvent(false);
                                StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMiCodesAvailable");
                                break;
                            }
                            cFLMICodes.SetConditions(PlantMaintenanceTools.GetConditions(conditions, "Code"));
                        }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(cFLMICodes);
                        }
                        break;

                    // Meter types are filtered by the physical MI code when one is set, and by the
                    // MI code otherwise.
                    case "CFLMeterTypes":
                        var cFLPhsMeterTypes = cflCollection.Item(cflEvent.ChooseFromListUID);
                        try
                        {
                            if (!String.IsNullOrEmpty(document.U_PhysicalMICode))
                            {
                                var conditionsEmTypes = PlantMaintenanceTools.GetData(MeterReadingResources.GetEmTypesWithSpecifiedPhysicalMi, document.U_PhysicalMICode, true);
                                if (conditionsEmTypes.Count == 0)
                                {
                                    this.SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoEmTypesAvailableForSelectedPhysicalMiCode", document.U_PhysicalMICode);
                                    break;
                                }
                                cFLPhsMeterTypes.SetConditions(PlantMaintenanceTools.GetConditions(conditionsEmTypes, "Code"));
                            }
                            else
                            {
                                // This fallback passes U_MICode even when it is empty. The query
                                // then decides which meter types qualify.
                                var conditionsEmTypes = PlantMaintenanceTools.GetData(MeterReadingResources.GetEmTypesWithSpecifiedMiCode, document.U_MICode, true);
                                if (conditionsEmTypes.Count == 0)
                                {
                                    this.SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoEmTypesWhichAreAssignedToAnyMiCode");
                                    break;
                                }
                                cFLPhsMeterTypes.SetConditions(PlantMaintenanceTools.GetConditions(conditionsEmTypes, "Code"));
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(cFLPhsMeterTypes);
                        }
                        break;

                    case "CFLPhsMICodes":
                        // Physical MI codes use a four-level cascade: both MI code and meter type,
                        // then MI code only, then meter type only, then no filter value at all.
                        // For example, MI code set and meter type empty takes the second branch.
                        var cFLPhsMICodes = cflCollection.Item(cflEvent.ChooseFromListUID);
                        try
                        {
                            // Both values must be non-empty for the combined query. If either one
                            // is missing, the narrower branches below are tried in order.
                            if (!String.IsNullOrEmpty(document.U_MICode) && !String.IsNullOrEmpty(document.U_MeterType))
                            {
                                var conditionsPhsICodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetPhysicalMiCodesWithSpecifiedMiCodeAndEmType, document.U_MICode, document.U_MeterType, true);
                                if (conditionsPhsICodes.Count == 0)
                                {
                                    this.SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoPhysicalMiCodesAvailableForSelectedMiCodeAndEmType", document.U_MICode, document.U_MeterType);
                                    break;
                                }
                                cFLPhsMICodes.SetConditions(PlantMaintenanceTools.GetConditions(conditionsPhsICodes, "Code"));
                            }
                            else if (!String.IsNullOrEmpty(document.U_MICode))
                            {
                                var conditionsPhsICodes = PlantMaintenanceTools.GetData(MeterReadingResources.GetPhysicalMiCodesWithSpecifiedMiCode, document.U_MICode, true);
                                if (conditionsPhsICodes.Count == 0)
                                {
                                    this.SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoPhysicalMiCodesAvailableForSelectedMiCode", document.U_MICode);
                                    break;
                                }
                                cFLPhsMICodes.SetConditions(PlantMaintenanceTools.GetConditions(conditionsPhsICodes, "Code"));
                            }
                            else if (!String.IsNullOrEmpty(document.U_MeterType))
                            {
                                var conditions = PlantMaintenanceTools.GetData(MeterReadingResources.GetPhysicalMiCodesWithSpecifiedEmType, document.U_MeterType, true);
                                if (conditions.Count == 0)
                                {
                                    this.SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoPhysicalMiCodesAvailableForSelectedEmType", document.U_MeterType);
                                    break;
                                }
                                cFLPhsMICodes.SetConditions(PlantMaintenanceTools.GetConditions(conditions, "Code"));
                            }
                            else
                            {
                                // With neither MI code nor meter type filled, the whole
                                // GetPhysicalMiCodes result becomes the condition set.
                                var conditions = PlantMaintenanceTools.GetData(MeterReadingResources.GetPhysicalMiCodes, true);
                                if (conditions.Count == 0)
                                {
                                    this.SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoPhysicalMiCodesWhichAreAssignedToAnyMiCode");
                                    break;
                                }
                                cFLPhsMICodes.SetConditions(PlantMaintenanceTools.GetConditions(conditions, "Code"));
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(cFLPhsMICodes);
                        }
                        break;

                    // Maintenance orders can only be chosen once an MI code is set. Without one,
                    // the list is blocked and the user is told to pick the MI code first.
                    case "CFLMainOrders":
                        var cFLMainOrders = cflCollection.Item(cflEvent.ChooseFromListUID);
                        try
                        {
                            if (String.IsNullOrEmpty(document.U_MICode))
                            {
                                this.SetBubbleEvent(false);
                                StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
                            }
                            else
                            {
                                var conditions = PlantMaintenanceTools.GetData(MeterReadingResources.GetMaintenanceOrders, document.U_MICode, true);
                                if (conditions.Count == 0)
                                {
                                    this.SetBubbleEvent(false);
                                    StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMaintenanceOrdersInReleaseStatus", document.U_MICode);
                                    break;
                                }
                                // Maintenance orders are documents, so the conditions match on
                                // "DocEntry" rather than "Code".
                                cFLMainOrders.SetConditions(PlantMaintenanceTools.GetConditions(conditions, "DocEntry"));
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(cFLMainOrders);
                        }
                        break;
                }
            }
            finally
            {
                // Releases the event, the list collection and the form in every exit path,
                // including the early breaks above.
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(cflCollection);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after a choose-from-list selection and copies the first selected row into the
        /// document. Dependent data is reloaded where needed, the result goes back to the form, and
        /// OK mode becomes Update mode. Find mode, a null selection or an empty selection leaves
        /// the form untouched.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable oDataTable = oCFLEvento.SelectedObjects;

            try
            {
                // In find mode the form holds search criteria rather than a document, so
                // selections are not turned into edits.
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                { return; }
                if (oDataTable == null)
                { return; }
                // Rows is fetched only to check the selection count, and it has its own finally so
                // it is released even on the early returns.
                var rows = oDataTable.Rows;
                try
                {
                    if (rows.Count == 0)
                    { return; }

                    try
                    {
                        // The form is frozen while many fields are rewritten. The matching finally
                        // unfreezes it on every path, including the returns inside the cases.
                        form.Freeze(true);

                        IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                        document.LoadFromForm(form, true);

                        switch (oCFLEvento.ChooseFromListUID)
                        {
                            case "CFLMICodes":
                                #region PhsMiCode

                                // Only row 0 of the selection is used, so any extra rows from a
                                // multi-select are ignored. An empty code stops the handler
                                // without changing the form.
                                var value1 = oDataTable.GetValue("Code", 0).ToString();
                                if (value1 == null)
                                { return; }
                                if (String.IsNullOrEmpty(value1))
                                { return; }

                                // LoadMeterReadingData is reached by casting to the concrete
                                // MeterReading class because IMeterReading does not expose it
                                // here. It reloads the reading data for the newly chosen MI code
                                // before the form is refreshed.
                                document.U_MICode = value1.ToString();
                                ((CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading)document).LoadMeterReadingData();

                                document.LoadToForm(form);

                                // Switching OK to Update marks the record as changed so the new
                                // value has to be saved.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                { form.Mode = BoFormMode.fm_UPDATE_MODE; }

                                #endregion PhsMiCode
                                break;

                            case "CFLMainOrders":
                                #region Mainorders

                                // Maintenance orders are keyed by DocEntry, so that column is read
                                // instead of Code.
                                var value3 = oDataTable.GetValue("DocEntry", 0).ToString();
                                if (value3 == null)
                                { return; }
                                if (String.IsNullOrEmpty(value3))
                                { return; }

                                document.U_MaintenanceOrder = value3.ToString();

                                document.LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                { form.Mode = BoFormMode.fm_UPDATE_MODE; }

                                #endregion Mainorders
                                break;

                            case "CFLPhsMICodes":
                                #region Emcode

                                var value5 = oDataTable.GetValue("Code", 0).ToString();
                                if (value5 == null)
                                { return; }
                                if (String.IsNullOrEmpty(value5))
                                { return; }

                                // Choosing a physical MI code also resets U_Meter to Meter.Of and
                                // the status to Created before the form is refreshed.
                                document.U_PhysicalMICode = value5.ToString();

                                document.U_Meter = Meter.Of;
                                document.U_Status = MeterReadingStatus.Created;

                                document.LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                { form.Mode = BoFormMode.fm_UPDATE_MODE; }

                                #endregion Emcode
                                break;

                            case "CFLMeterTypes":
                                #region MeterTypes

                                var value7 = oDataTable.GetValue("Code", 0).ToString();
                                if (value7 == null)
                                { return; }
                                if (String.IsNullOrEmpty(value7))
                                { return; }

                                document.U_MeterType = value7.ToString();

                                // The meter unit comes from the selected list row, so the list's
                                // data source must expose a "U_MeterUnit" column.
                                document.U_MeterUnit = oDataTable.GetValue("U_MeterUnit", 0).ToString();
                                ((CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading)document).LoadMeterReadingData();

                                document.LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                { form.Mode = BoFormMode.fm_UPDATE_MODE; }

                                #endregion MeterTypes
                                break;

                            // No matching case exists in OnChooseFromListBefore, so this list
                            // opens without extra conditions and the chosen code is stored as is.
                            case "CFLTempMainOrders":
                                #region TempMainOrders

                                var value9 = oDataTable.GetValue("Code", 0).ToString();
                                if (value9 == null)
                                { return; }
                                if (String.IsNullOrEmpty(value9))
                                { return; }

                                document.U_TemplateMainOrder = value9.ToString();

                                document.LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                { form.Mode = BoFormMode.fm_UPDATE_MODE; }

                                #endregion TempMainOrders
                                break;

                            case "CFLCheckpoints":
                                #region Checkpoints

                                // A checkpoint pick reads several columns straight from the
                                // selected row. Template, status and priority come from the
                                // checkpoint table through GetCheckpointData.
                                var value11 = oDataTable.GetValue("Code", 0).ToString();
                                var checkScope = oDataTable.GetValue("U_CheckScope", 0).ToString();
                                var requiredEntry = oDataTable.GetValue("U_RequiredEntry", 0).ToString();
                                var meterType = oDataTable.GetValue("U_MeterType", 0).ToString();
                                var followUp = oDataTable.GetValue("U_FollowUp", 0).ToString();
                                var miCode = oDataTable.GetValue("U_MICode", 0).ToString();
                                if (String.IsNullOrEmpty(value11))
                                { return; }

                                var data = GetCheckpointData(value11);

                                document.U_CheckCode = value11.ToString();

                                document.U_CheckScope = checkScope;
                                // The checkpoint type is fixed to EmStands whatever the selected
                                // row holds.
                                document.U_CheckpointType = CheckpointType.EmStands;
                                // Only the string "Y" maps to Yes. Any other value, including an
                                // empty one, becomes No, and the same rule applies to U_FollowUp
                                // below.
                                document.U_RequiredEntry = requiredEntry == "Y" ? YesNoType.Yes : YesNoType.No;
                                document.U_Done = YesNoType.No;
                                document.U_MeterType = meterType;
                                document.U_MICode = miCode;
                                document.U_FollowUp = followUp == "Y" ? YesNoType.Yes : YesNoType.No;
                                // If the checkpoint row is not found, these three fields are set
                                // to empty strings, since GetCheckpointData returns its defaults.
                                document.U_TemplateMainOrder = data["Template"];
                                document.U_MainOrderStatus = data["Status"];
                                document.U_MainOrderPriority = data["Priority"];
                                // The finding code is cleared because findings depend on the check
                                // code. FillFindingsComboBox reloads the choices for the new
                                // checkpoint.
                                document.U_FindCode = "";

                                document.LoadToForm(form);

                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                { form.Mode = BoFormMode.fm_UPDATE_MODE; }

                                #endregion Checkpoints
                                break;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                }
            }
            finally
            {
                Memory.ReleaseComObject(oDataTable);
                Memory.ReleaseComObject(oCFLEvento);
                Memory.ReleaseComObject(form);
            }
        }

        private Dictionary<string, string> GetCheckpointData(string code)
        {
            Dictionary<string, string> data = new Dictionary<string, string>(1);
            data.Add("Template", "");
            data.Add("Status", "");
            data.Add("Priority", "");

            // The query selects three result fields from a single table, filtered by Code equal to
            // the passed value.
            var query = new QueryManager();
            query.SimpleTableName = "@DORBEFEN_OTCH";
            query.SetSimpleResultFields("U_TemplateMainOrder", "U_MainOrderStatus", "U_MainOrderPriority");
            query.SetSimpleWhereFields("Code");

            using (CTRecordset result = query.ExecuteSimpleParameters("", code))
            {
                if (result.RecordCount == 0)
                { return data; }

                data["Template"] = result.Fields.Item("U_TemplateMainOrder").Value.ToString();
                data["Status"] = result.Fields.Item("U_MainOrderStatus").Value.ToString();
                data["Priority"] = result.Fields.Item("U_MainOrderPriority").Value.ToString();

                return data;
            }
        }

        /// <summary>
        /// Handles the link buttons next to header fields. Each one reads the document from the
        /// form and opens the related master data or document form for the linked value. An empty
        /// field makes the click do nothing here. The event is not cancelled, so default handling
        /// still follows.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "MiCodeLnk":
                        {
                            IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                            document.LoadFromForm(form);

                            if (String.IsNullOrEmpty(document.U_MICode))
                            { break; }
                            // The fourth argument passed to OpenMasterDataForm is false for every
                            // master data link in this class.
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", document.U_MICode, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMIT, false);
                        }
                        break;

                    case "LastDocLnk":
                        {
                            IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                            document.LoadFromForm(form);

                            if (String.IsNullOrEmpty(document.U_LastReadingDocument))
                            { break; }
                            // The last reading document opens in another meter reading form, so it
                            // is handled by this same class.
                            FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", document.U_LastReadingDocument, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                        }
                        break;

                    case "MainOrdLnk":
                        {
                            IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                            document.LoadFromForm(form);

                            if (String.IsNullOrEmpty(document.U_MaintenanceOrder))
                            { break; }
                            FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", document.U_MaintenanceOrder, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTN);
                        }
                        break;

                    case "PhsMetLnk":
                        {
                            IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                            document.LoadFromForm(form);

                            if (String.IsNullOrEmpty(document.U_PhysicalMICode))
                            { break; }
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", document.U_PhysicalMICode, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMIT, false);
                        }
                        break;

                    case "MetTypeLnk":
                        {
                            IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                            document.LoadFromForm(form);

                            if (String.IsNullOrEmpty(document.U_MeterType))
                            { break; }

                            // The meter type only gates the click. The EMType form is dispatched
                            // without passing the code, so it opens without a preselected meter
                            // type.
                            FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                        }
                        break;

                    case "ChkCodeLnk":
                        {
                            IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                            document.LoadFromForm(form);

                            if (String.IsNullOrEmpty(document.U_CheckCode))
                            { break; }
                            FormOpener.OpenMasterDataForm("DORBEFEN_TempCheck", document.U_CheckCode, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OTCH, false);
                        }
                        break;

                    case "TempMOLnk":
                        {
                            IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                            document.LoadFromForm(form);

                            if (String.IsNullOrEmpty(document.U_TemplateMainOrder))
                            { break; }
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", document.U_TemplateMainOrder, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OTMO, false);
                        }
                        break;

                    case "MoPrtyLnk":
                        {
                            // The priority link opens the priority form without reading the
                            // document or checking any field.
                            FormDispatcher.Dispatch("DORBEFEN_Priority").LoadForm();
                        }
                        break;

                    case "MoFoUpLnk":
                        {
                            IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                            document.LoadFromForm(form);

                            // The follow-up order is a maintenance order document, so it opens in
                            // the same form type as MainOrdLnk.
                            if (String.IsNullOrEmpty(document.U_FollowUpMaintenanceOrder))
                            { break; }
                            FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", document.U_FollowUpMaintenanceOrder, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTN);
                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Opens the master data behind a link clicked in the inheritance matrix "DORBEFEN_MRD1". Only
        /// the MICode and MeterType columns react; other columns keep the default link behaviour.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "DORBEFEN_MRD1" && itemEvent.ColUID == "MICode")
                {
                    IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                    document.LoadFromForm(form);
                    document.Inheritences.SetCurrentLine(itemEvent.Row - 1);

                    if (String.IsNullOrEmpty(document.Inheritences.U_MICode))
                    { return; }
                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", document.Inheritences.U_MICode, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMIT, false);
                }
                else if (itemEvent.ItemUID == "DORBEFEN_MRD1" && itemEvent.ColUID == "MeterType")
                {
                    IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                    document.LoadFromForm(form);
                    document.Inheritences.SetCurrentLine(itemEvent.Row - 1);

                    if (String.IsNullOrEmpty(document.Inheritences.U_MeterType))
                    { return; }

                    // As with the header link, the meter type only gates the click and the EMType
                    // form opens without the code.
                    FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Treats the "Load" user data source as a counter of matrix loads to suppress. While it is
        /// positive, each load is cancelled and the counter drops by one. For example, "2" blocks
        /// the next two loads and ends at "0".
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var loadUserDataSource = userDataSources.Item("Load");
            try
            {
                // A value that Convert.ToInt32 cannot parse, such as an empty string, throws. The
                // catch below swallows it, so the matrix loads normally.
                var load = Convert.ToInt32(loadUserDataSource.ValueEx);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    // The new count is written back as a string because user data sources hold
                    // their value as text.
                    loadUserDataSource.ValueEx = ((int)(load - 1)).ToString();
                }
            }
            catch
            {
                // Ignore
            }
            finally
            {
                Memory.ReleaseComObject(loadUserDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Routes clicks on buttons and the findings combo to the private helpers below. UID "1" is
        /// the form's standard add/OK button. It is only taken over in Add mode, and in other modes
        /// the default handling runs unchanged.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
            switch (itemEvent.ItemUID)
            {
                case "FindingCmb"://FindingCMB
                    // The findings list is rebuilt on each click, before the dropdown opens, so it
                    // matches the check code currently on the form.
                    FillFindingsComboBox(form);
                    break;

                case "1":
                    {
                        if (form.Mode == BoFormMode.fm_ADD_MODE)
                            AddMeterReadingDocument(form);
                    }
                    break;

                case "PrpgtBtn":
                    {
                        PropagateReadingData(form);
                    }
                    break;

                case "CloseBtn":
                    {
                        CloseDocument(form);
                    }
                    break;

                case "CancelBtn":
                    {
                        CancelDocument(form);
                    }
                    break;
            }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// When the series combo changes outside find and view modes, shows the next document
        /// number for the new series in "DocNumTbx".
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "SeriesCmb" && form.Mode != BoFormMode.fm_FIND_MODE && form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    var items = form.Items;
                    var seriesItem = items.Item("SeriesCmb");
                    var seriesComboBox = seriesItem.Specific as ComboBox;
                    var selectedValue = seriesComboBox.Selected;
                    try
                    {
                        string seriesValue = selectedValue.Value;
                        IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                        document.LoadFromForm(form, true);

                        int series = 0;
                        // If the selected value is not a number, TryParse leaves series at 0.
                        int.TryParse(seriesValue, out series);
                        document.Series = series;

                        var docNumItem = items.Item("DocNumTbx");
                        var docNumEditText = docNumItem.Specific as EditText;
                        try
                        {
                            // The number is taken from DocumentSeriesTools for this form type and
                            // series and written straight into the edit text.
                            docNumEditText.Value = DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_MeterRead", document.Series).ToString();
                        }
                        finally
                        {
                            Memory.ReleaseComObject(docNumEditText);
                            Memory.ReleaseComObject(docNumItem);
                        }

                        document.LoadToForm(form);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(selectedValue);
                        Memory.ReleaseComObject(seriesComboBox);
                        Memory.ReleaseComObject(seriesItem);
                        // The combo's selected value, the combo, its item and the item collection
                        // are all released in this finally, whether or not the number lookup
                        // succeeded.
                        Memory.ReleaseComObject(items);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Adds the document built from the form. Add returning 0 counts as success. The default
        /// add is cancelled in every outcome, so the record is not added a second time.
        /// </summary>
        private void AddMeterReadingDocument(Form form)
        {
            if (form.Mode == BoFormMode.fm_ADD_MODE)
            {
                form.Freeze(true);

                IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                document.LoadFromForm(form, true);

                bool status = false;
                try
                {
                    // Any exception from Add is shown on the status bar and treated as a failure.
                    status = (document.Add() == 0);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    status = false;
                }
                finally
                {
                    // Cancelling the bubble in finally blocks the form's own add even after an
                    // exception.
                    SetBubbleEvent(false);
                    if (status)
                    {
                        // DocEntry and the maintenance order are read before the form is closed,
                        // because the form and its document are unusable afterwards.
                        int id = document.DocEntry;
                        string mainOrderDocEntry = document.U_MaintenanceOrder;
                        FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", id.ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Updated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                        // Setting OK mode before Close lets the form close as unchanged. The saved
                        // record is reopened in the new form opened above.
                        form.Mode = BoFormMode.fm_OK_MODE;
                        form.Close();
                        if (!String.IsNullOrWhiteSpace(mainOrderDocEntry))
                        {
                            // A linked maintenance order form is refreshed so it shows the new
                            // meter reading.
                            FormOpener.FindFormAndRefresh("DORBEFEN_MainOrd", "@DORBEFEN_OMTR", "DocEntry", mainOrderDocEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTN);
                        }
                    }
                    else
                    { form.Freeze(false); }
                }
            }
        }

        /// <summary>
        /// Saves meter data and updates the stored record. In Add mode the document is first added.
        /// Its record is then reloaded by key, SaveMeterData is applied, and Update writes it.
        /// Success and failure end the same way as in AddMeterReadingDocument.
        /// </summary>
        private void PropagateReadingData(Form form)
        {
            IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
            document.LoadFromForm(form);

            // Outside Add mode this DocEntry is the key of the stored record. In Add mode it is
            // replaced with the new key once Add succeeds.
            var docEntry = document.DocEntry;
            var mainOrderDocEntry = document.U_MaintenanceOrder;
            bool status = false;
            bool needUpdateForm = false;
            try
            {
                form.Freeze(true);
                if (form.Mode == BoFormMode.fm_ADD_MODE)
                {
                    // If Add fails, status stays false and the update step below is skipped.
                    status = (document.Add() == 0);
                    docEntry = document.DocEntry;
                    document.LoadToForm(form);
                    needUpdateForm = true;
                }
                else
                {
                    // In the other modes the record already exists, so the update step runs
                    // straight away.
                    status = true;
                }
                if (status)
                {
                    IMeterReading document2 = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                    document2.GetByKey(docEntry.ToString());
                    // After a fresh add the stored record is used as is. Otherwise the current
                    // form values are laid over the stored copy before saving, so unsaved edits
                    // are included.
                    if (!needUpdateForm)
                    {
                        document2.LoadFromForm(form);
                    }
                    ((CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading)document2).SaveMeterData();
                    status = (document2.Update() == 0);
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                status = false;
            }
            finally
            {
                SetBubbleEvent(false);
                if (status)
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", docEntry.ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Updated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    form.Mode = BoFormMode.fm_OK_MODE;
                    form.Close();
                    if (!String.IsNullOrWhiteSpace(mainOrderDocEntry))
                    {
                        FormOpener.FindFormAndRefresh("DORBEFEN_MainOrd", "@DORBEFEN_OMTR", "DocEntry", mainOrderDocEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTN);
                    }
                }
                else
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Closes the checkpoint of the stored record and updates it. An already closed document
        /// returns before the event is cancelled, so the click then gets default handling.
        /// </summary>
        private void CloseDocument(Form form)
        {
            IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
            document.LoadFromForm(form);
            if (document.U_Status == MeterReadingStatus.Closed)
            { return; }
            int docEntry = document.DocEntry;
            var mainOrderDocEntry = document.U_MaintenanceOrder;
            bool status = false;
            try
            {
                form.Freeze(true);

                // The work is done on a fresh copy loaded by key, so edits still unsaved on the
                // form are not part of this update.
                IMeterReading document2 = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                document2.GetByKey(docEntry.ToString());
                ((CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading)document2).CloseCheckPoint();
                status = (document2.Update() == 0);
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                status = false;
            }
            finally
            {
                SetBubbleEvent(false);
                if (status)
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", docEntry.ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Updated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    form.Mode = BoFormMode.fm_OK_MODE;
                    form.Close();
                    if (!String.IsNullOrWhiteSpace(mainOrderDocEntry))
                    {
                        FormOpener.FindFormAndRefresh("DORBEFEN_MainOrd", "@DORBEFEN_OMTR", "DocEntry", mainOrderDocEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTN);
                    }
                }
                else
                {
                    // On failure the form stays open and is only unfrozen, keeping its current
                    // values.
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Marks the stored record as Cancelled and updates it. An already cancelled document
        /// returns early without cancelling the event.
        /// </summary>
        private void CancelDocument(Form form)
        {
            IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
            document.LoadFromForm(form);
            if (document.U_Status == MeterReadingStatus.Cancelled)
            { return; }
            int docEntry = document.DocEntry;
            var mainOrderDocEntry = document.U_MaintenanceOrder;
            bool status = false;
            try
            {
                form.Freeze(true);

                IMeterReading document2 = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                document2.GetByKey(docEntry.ToString());
                // Only the status is changed on the database copy. Unsaved form edits are not
                // written.
                document2.U_Status = MeterReadingStatus.Cancelled;
                status = (document2.Update() == 0);
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                status = false;
            }
            finally
            {
                SetBubbleEvent(false);
                if (status)
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", docEntry.ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Updated"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                    form.Mode = BoFormMode.fm_OK_MODE;
                    form.Close();
                    if (!String.IsNullOrWhiteSpace(mainOrderDocEntry))
                    {
                        FormOpener.FindFormAndRefresh("DORBEFEN_MainOrd", "@DORBEFEN_OMTR", "DocEntry", mainOrderDocEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTN);
                    }
                }
                else
                {
                    form.Freeze(false);
                }
            }
        }

        private Dictionary<string, string> GetFindings(string code)
        {
            Dictionary<string, string> findings = new Dictionary<string, string>();
            var query = new QueryManager();
            query.SimpleTableName = "@DORBEFEN_TCH1";
            query.SetSimpleResultFields("U_FindCode", "U_Description");
            query.SetSimpleWhereFields("Code", "U_Select");
            using (CTRecordset result = query.ExecuteSimpleParameters("", code, "Y"))
            {
                int rowCount = result.RecordCount;
                if (rowCount == 0)
                { return findings; }

                for (int i = 0; i < rowCount; i++)
                {
                    // The recordset exposes the current row's fields, and MoveNext at the end of
                    // each pass advances to the next row.
                    string key = result.Fields.Item("U_FindCode").Value.ToString();
                    string value = result.Fields.Item("U_Description").Value.ToString();
                    if (!findings.Keys.ToList().Contains(key))
                    {
                        findings.Add(key, value);
                    }
                    result.MoveNext();
                }
                return findings;
            }
        }

        /// <summary>
        /// Rebuilds the values of the "FindingCmb" combo from the findings of the document's check
        /// code. Without a check code the combo is left empty.
        /// </summary>
        private void FillFindingsComboBox(Form form)
        {
            // Freeze is called before the try, and the finally unfreezes the form on every path,
            // including the early return.
            form.Freeze(true);
            var items = form.Items;
            var item = items.Item("FindingCmb");
            var comboBox = (ComboBox)item.Specific;
            var validValues = comboBox.ValidValues;

            try
            {
                // Removing index 0 once per original entry empties the list, because the remaining
                // values shift down. Three values take three removals.
                int itemNumber = validValues.Count;
                if (itemNumber > 0)
                {
                    for (int i = 0; i < itemNumber; i++)
                    {
                        validValues.Remove(0, BoSearchKey.psk_Index);
                    }
                }
                IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                document.LoadFromForm(form);
                if (String.IsNullOrWhiteSpace(document.U_CheckCode))
                { return; }
                var findings = GetFindings(document.U_CheckCode);
                foreach (var finding in findings)
                {
                    // Values are added in the dictionary's enumeration order, with the find code
                    // as value and the description as its text.
                    validValues.Add(finding.Key.ToString(), finding.Value);
                }
                return;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(comboBox);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Handles the calculate button after its default press. It shows the inheritance tab,
        /// recalculates the reading data and writes it back. It then marks an OK-mode form as
        /// updated and refreshes control states through UISetFormControls.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
            switch (itemEvent.ItemUID)
            {
                case "CalcBtn":
                    {
                        form.Freeze(true);
                        // The folder is selected before calculating, so the inheritance tab is
                        // shown even if the calculation then fails.
                        MeterReadingForm.SelectFolder(form, "InheritTab");
                        try
                        {
                            IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                            document.LoadFromForm(form);

                            ((CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading)document).CalculateMeterReadingData();

                            document.LoadToForm(form);

                            if (form.Mode == BoFormMode.fm_OK_MODE)
                            { form.Mode = BoFormMode.fm_UPDATE_MODE; }

                            CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, document);
                        }
                        catch (Exception ex)
                        {
                            // A calculation error is shown on the status bar instead of leaving
                            // the handler. The form keeps whatever was loaded before the failure.
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    break;
            }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// For a form opened in Add mode, round-trips the document through LoadFromForm and
        /// LoadToForm, so the values the document derives are written into the new form. Other
        /// modes are left as loaded.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);

                if (form.Mode == BoFormMode.fm_ADD_MODE)
                {
                    IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                    document.LoadFromForm(form);

                    document.LoadToForm(form);
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after a watched item is validated with a changed value. It rebuilds the document
        /// from the form and writes it back, and for "ValueTbx" it first reloads the reading data
        /// and refreshes control states. Unchanged or unwatched items are ignored.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IMeterReading document = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OMTR);
                    document.LoadFromForm(form, true);

                    switch (itemEvent.ItemUID)
                    {
                        case "ValueTbx":
                            ((CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading)document).LoadMeterReadingData();
                            // Here UISetFormControls runs before LoadToForm, while the calculate
                            // button runs it after.
                            CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, document);
                            break;
                    }

                    document.LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx is "DORBEFEN_MeterRead". Events from other
        /// form types return false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MeterRead";
        }
    }
}
