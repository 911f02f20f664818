/*
 * Serves requests from the Gantt ActiveX control on an SAP Business One form, which arrive as pipe
 * messages whose EventSender is "GanttXControl". MessageRecived handles one-way events. Most of
 * them store a type marker and the message parameters in FormDataHolder under the form's UID and
 * then click the form's "altRes" item, so the work continues in whatever handles that click. Sort
 * settings and form mode changes are applied directly, and a Reschedule event reschedules one
 * manufacturing order and pushes it back to the control. ResponseMessageRecived handles
 * request-reply events and puts a serialized answer in the Response it returns: alternative
 * resources from the routing-operation table, resource or group overload data read through the
 * event server's dispatcher, or extra task data as JSON.
 */
using SAPbouiCOM;
using Application = SAPbouiCOM.Framework.Application;
using Form = SAPbouiCOM.Form;
using System;
using System.Linq;
using System.Windows;
using System.Globalization;
using System.Collections.Generic;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.PipeEvents;
using CylaLia.Core.UI.PipeEvents.Server;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Scheduling.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.GanttChart;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Exceptions;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Diagnostics.Logger;
using System.Threading;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Scheduling.Resources.V2;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using Newtonsoft.Json;
using System.Runtime.Remoting.Messaging;
using CylaLia.ProcessForce.API.Queries.SchedulingQueries;
using CylaLia.ProcessForce.Gantt.NEW;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.CreationActivities;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.LinkActivities;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RequestedProductsActivities;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.UpdateWhiteListActivites;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    /// <summary>
    /// Holds no state except the Response field. Each message is routed by comparing its event type
    /// with the constants below using ordinal, case-sensitive equality, so a type sent with
    /// different casing is not handled.
    /// </summary>
    class GanttXControlEventHandler
    {

        /// <summary>
        /// These sender and event type names must match exactly the strings the Gantt control
        /// sends. Note that "AtlRes" and "altResMulti" differ in spelling and case from the
        /// "altRes" item and FormDataHolder key used below.
        /// </summary>
        public const string GantActiveXSouceType = "GanttXControl";
        public const string OpenFormEventType = "OpenForm";
        public const string RefreshData = "RefreshData";
        public const string SaveRscSort = "SaveRscSort";
        public const string ChangeStatus = "ChangeStatus";
        public const string GetAlternativeResourcesType = "AtlRes";
        public const string GetAlternativeResourcesTypeMulti = "altResMulti";
        public const string GetResourceAvalibilityData = "GetRscData";
        public const string GetResourceGroupAvalibilityData = "GetRscGrpData";
        /// <summary>
        /// Holds the result of the last alternative-resources request. The worker thread in
        /// ResponseMessageRecived writes it, and it is read only after that thread is joined; each
        /// such request overwrites it.
        /// </summary>
        public List<ManufacturingOrderResources> Response;

        /// <summary>
        /// GetPackageRsc and GetPackageGroup share this signature, so either can be run through
        /// Dispatcher.Invoke with the start date, end date and code as arguments.
        /// </summary>
        private delegate AvalibilityDataPackage GetPackageDelegate(DateTime startdate, DateTime enddate, string erscgrp);

#region Doing UI Events

        /// <summary>
        /// Saves Value into the U_GSort field of the resource with code scCode. A non-zero result
        /// from Update becomes an exception carrying the company's last error code and message.
        /// That exception, like any other failure, is caught here, registered and shown with the
        /// translated failure text, so it never reaches the caller.
        /// </summary>
        private void UpdateResourceSetting(string scCode,string Value)
        {
            try
            {
                CylaLia.ProcessForce.API.Documents.Resource.Resource rsc = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Resource);
                rsc.GetByRscCode(scCode);
                rsc.U_GSort = Value;
                if (rsc.Update() != 0)
                {
                    int errorCode;
                    string errorMessage;
                    ConnectionHolder.Company.GetLastError(out errorCode, out errorMessage);

                    throw new Exception(string.Format("Error {0}: {1}", errorCode, errorMessage));
                }
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_SAVEResourceSettingsSuccess"),
                    SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("DORBEFEN_SAVEResourceSettingsFailed"), true, ex);
            }

        }


        /// <summary>
        /// Entry point for one-way messages from the Gantt control. Messages from other senders and
        /// unknown event types are ignored. Parameters are read by key, so a message missing an
        /// expected key throws, and the catch below passes every exception on to the caller
        /// unchanged.
        /// </summary>
        public void MessageRecived(object obj, Message e)
        {
            try
            {
                if (e.EventSender == GantActiveXSouceType)
                {
                    if (e.EventType == RefreshData)
                    {
                        string FormUID = e.Parameters["FormUID"].ToString();
                        // The "type" marker tells whatever handles the altRes click which kind of
                        // request this is. It must be stored before the click, which is why the
                        // click comes last.
                        FormDataHolder.SetResource(FormUID, "type", "Refresh");
                        ConnectionHolder.Application.Forms.Item(FormUID).Items.Item("altRes").Click();
                    }

                    else if (e.EventType == SaveRscSort)
                    {
                        // RscCode names the resource and Body carries the sort setting to store.
                        // Failures are reported inside UpdateResourceSetting and not thrown from
                        // here.
                        string scCode = e.Parameters["RscCode"].ToString();
                        string Body = e.Parameters["Body"].ToString();
                        UpdateResourceSetting(scCode, Body);
                    }

                    else if (e.EventType == OpenFormEventType)
                    {
                        // A message lacking ObjecCode or DocEntry throws here, before anything is
                        // stored. The values themselves reach the form only through the whole
                        // parameter set, stored under the "OpenForm" key next to the "type"
                        // marker.
                        string objCode = e.Parameters["ObjecCode"].ToString();
                        string DocEntry = e.Parameters["DocEntry"].ToString();
                        string FormUID = e.Parameters["FormUID"].ToString();
                        FormDataHolder.SetResource(FormUID, "type", OpenFormEventType);
                        FormDataHolder.SetResource(FormUID, OpenFormEventType, e.Parameters);
                        ConnectionHolder.Application.Forms.Item(FormUID).Items.Item("altRes").Click();
                    }
                    else if (e.EventType == ChangeStatus)
                    {
                        string FormUID = e.Parameters["FormUID"].ToString();
                        string Mode = e.Parameters["Mode"].ToString();
                        // A Mode of "Updated" switches the form to update mode; any other value
                        // switches it to OK mode.
                        ChangeFormState(FormUID, Mode);
                    }
                    else if (e.EventType == GetAlternativeResourcesType)
                    {
                        // The single-task request is stored under the literal "altRes", not the
                        // "AtlRes" constant. The form therefore finds both the type marker and the
                        // parameters under "altRes".
                        string FormUID = e.Parameters["FormUID"].ToString();
                        Form form = ConnectionHolder.Application.Forms.Item(FormUID);
                        FormDataHolder.SetResource(FormUID, "type", "altRes");
                        FormDataHolder.SetResource(FormUID, "altRes", e.Parameters);
                        form.Items.Item("altRes").Click();
                    }

                    else if (e.EventType == GetAlternativeResourcesTypeMulti)
                    {
                        // The multi-task variant stores its marker and parameters under
                        // "altResMulti", which keeps it apart from a single-task request on the
                        // same form.
                        string FormUID = e.Parameters["FormUID"].ToString();
                        Form form = ConnectionHolder.Application.Forms.Item(FormUID);
                        FormDataHolder.SetResource(FormUID, "type", GetAlternativeResourcesTypeMulti);
                        FormDataHolder.SetResource(FormUID, GetAlternativeResourcesTypeMulti, e.Parameters);
                        form.Items.Item("altRes").Click();
                    }
                    else if (e.EventType == "Reschedule")
                    {
                        // Unlike the other events, this one does its work here and talks to the
                        // Gantt control directly.
                        GetRescheduledMOR(e);
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }

        }
        /// <summary>
        /// Builds overload data for a resource group between StartDate and EndDate. Both dates are
        /// parsed with the invariant culture, so their reading does not depend on the machine's
        /// regional settings. The query runs through the event server's dispatcher at Background
        /// priority, so it waits behind higher-priority work, and Invoke blocks here until it
        /// returns. There is no catch, so any failure goes to the caller.
        /// </summary>
        private AvalibilityDataPackage SendOverloadResourceGroupData(Message e)
        {
            var startdate = e.Parameters["StartDate"].ToString();
            var enddate = e.Parameters["EndDate"].ToString();
            string erscgrp = e.Parameters["RscGrp"].ToString();

            var sdt = Convert.ToDateTime(startdate, CultureInfo.InvariantCulture);
            var edt = Convert.ToDateTime(enddate, CultureInfo.InvariantCulture);
            var sd = new GetPackageDelegate(GetPackageGroup);

            var avalibilityDataPakage = EventServer.DispDispatcher.Invoke(
                sd,
                System.Windows.Threading.DispatcherPriority.Background,
                sdt, edt, erscgrp) as AvalibilityDataPackage;

            // The request's code, dates and event type are copied onto the reply, so the receiver
            // can match it to the request it answers.
            avalibilityDataPakage.RscParameter = erscgrp;
            avalibilityDataPakage.StartDate = sdt;
            avalibilityDataPakage.EndDate = edt;
            avalibilityDataPakage.DataType = e.EventType;


            return avalibilityDataPakage;
        }
        /// <summary>
        /// Works like the group version but for a single resource code. It runs at Send priority,
        /// the dispatcher's highest, so it goes ahead of other queued work.
        /// </summary>
        private AvalibilityDataPackage SendOverloadResourceData(Message e)
        {
            try
            {
                var startdate = e.Parameters["StartDate"].ToString();
                var enddate = e.Parameters["EndDate"].ToString();
                string rsc = e.Parameters["RscCode"].ToString();

                var sdt = Convert.ToDateTime(startdate, CultureInfo.InvariantCulture);
                var edt = Convert.ToDateTime(enddate, CultureInfo.InvariantCulture);
                var sd = new GetPackageDelegate(GetPackageRsc);

                var avalibilityDataPakage = EventServer.DispDispatcher.Invoke(
                    sd,
                    System.Windows.Threading.DispatcherPriority.Send,
                    sdt, edt, rsc) as AvalibilityDataPackage;

                avalibilityDataPakage.RscParameter = rsc;
                avalibilityDataPakage.StartDate = sdt;
                avalibilityDataPakage.EndDate = edt;
                avalibilityDataPakage.DataType = e.EventType;


                return avalibilityDataPakage;

            }
            catch (Exception ex)
            {
                // Any failure, including a bad date or a missing parameter, is registered and
                // yields an empty package with an empty Data list. Its RscParameter, dates and
                // DataType are left unset, and the caller cannot tell this apart from a real reply
                // except by those empty fields.
                ExceptionHandler.RegisterErrorAndDisplay("Get Resource Availability Data Failed", true, ex);
                return new AvalibilityDataPackage { Data = new List<AvalibilityData>() };
            }
        }
        /// <summary>
        /// Runs on the dispatcher thread. The using statement disposes the recordset once
        /// PreparePakage has copied its rows, so the returned package holds no reference to it.
        /// </summary>
        private AvalibilityDataPackage GetPackageRsc(DateTime startdate, DateTime enddate , string erscgrp)
        {
            AvalibilityDataPackage avalibilityDataPackage;
            using (var rec = CylaLia.ProcessForce.API.Queries.Query.SchedulingQueries.GetResourceOverload(string.Empty, startdate, enddate, erscgrp))
                avalibilityDataPackage = PreparePakage(rec);
            return avalibilityDataPackage;
        }
        /// <summary>
        /// Follows the same pattern as GetPackageRsc but queries overload for a resource group; the
        /// parameter erscgrp carries the group code.
        /// </summary>
        private AvalibilityDataPackage GetPackageGroup(DateTime startdate, DateTime enddate , string erscgrp)
        {
            AvalibilityDataPackage avalibilityDataPackage;
            using (var rec = CylaLia.ProcessForce.API.Queries.Query.SchedulingQueries.GetResourceGroupOverload(string.Empty, startdate, enddate, erscgrp))
                avalibilityDataPackage = PreparePakage(rec);
            return avalibilityDataPackage;
        }
        /// <summary>
        /// Copies each row into an AvalibilityData: column czas goes to Minutes, U_RscCode to
        /// RscCode and DocEntry to DocEntry. It reads RecordCount rows, starting at the recordset's
        /// current row and calling MoveNext after each. A query with no rows yields a package whose
        /// Data list is empty, not null.
        /// </summary>
        private AvalibilityDataPackage PreparePakage(CTRecordset rec)
        {
            AvalibilityDataPackage avalibilityDataPackage = new AvalibilityDataPackage();
            avalibilityDataPackage.Data = new List<AvalibilityData>();
            for (int i = 0; i < rec.RecordCount; i++)
            {
                AvalibilityData avalibilityData = new AvalibilityData
                {
                    Minutes = rec.Fields.Item("czas").Value,
                    RscCode = rec.Fields.Item("U_RscCode").Value,
                    DocEntry = rec.Fields.Item("DocEntry").Value
                };
                avalibilityDataPackage.Data.Add(avalibilityData);

                rec.MoveNext();
            }
            return avalibilityDataPackage;
        }
        /// <summary>
        /// Sets the form's mode from the control's Mode value. Resize is passed the form's own
        /// width and height, so its size stays the same. Errors are registered and shown, not
        /// thrown.
        /// </summary>
        private void ChangeFormState(string FormUID, string FormMode)
        {
            try
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUID);
                form.Mode = FormMode == "Updated" ? BoFormMode.fm_UPDATE_MODE : BoFormMode.fm_OK_MODE;
                form.Resize(form.Width, form.Height);

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay("Change From State", true, ex);
            }
        }
        /// <summary>
        /// Opens the master-data form for a resource (RscCode) or an operation code (OprCode), or
        /// the standard sales order form (SalesOrder), using DocEntry as the key. Any other
        /// formType opens nothing. Failures are registered and shown.
        /// </summary>
        private void OpenForm(string formType, string DocEntry)
        {
            try
            {
                switch (formType)
                {

                    case "RscCode":
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12",
                            DocEntry, ObjectTypes.Resource, false);

                        break;
                    case "OprCode":
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14",
                            DocEntry, ObjectTypes.OperationCode, false);

                        break;
                    case "SalesOrder":
                        ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Order,"",  DocEntry);
                        break;

                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay("Open Form From Gantt Chart Failed", true, ex);
            }

        }
#endregion
        

        /// <summary>
        /// Unknown codes fall back to FixedHours. A null string also takes the default branch,
        /// because a switch on null matches no case label.
        /// </summary>
        private RateType GEtRateType( string str)
        {

            // Codes are matched exactly and case-sensitively. For example, "PPM" gives
            // PiecesPerMinute, "MPP" gives MinutesPerPiece, and "ppm" falls to the default.
            switch (str){
                case "FM":
                    return RateType.FixedMinutes;
                case "FS":
                    return RateType.FixedSeconds;
                case "FH":
                    return RateType.FixedHours;
                case "PPM":
                    return RateType.PiecesPerMinute;
                case "PPS":
                    return RateType.PiecesPerSecond;
                case "PPH":
                    return RateType.PiecesPerHour;
                case "MPP":
                    return RateType.MinutesPerPiece;
                case "SPP":
                    return RateType.SecondsPerPiece;
                case "HPP":
                    return RateType.HoursPerPiece;
                default:
                    return RateType.FixedHours;
            };

        }
        public List<ManufacturingOrderResources> GetAlternativeResources(Dictionary<string, object> parameters)
        {
            try
            {
                List<ManufacturingOrderResources> ret = new List<ManufacturingOrderResources>();
                var U_BomCode = parameters["U_BomCode"].ToString();
                var U_RevCode = parameters["U_RevCode"].ToString();
                var U_RtgOprCode = parameters["U_RtgOprCode"].ToString();
                var U_RtgCode = parameters["U_RtgCode"].ToString();
                var U_OprCode = parameters["U_OprCode"].ToString();
                CTRecordset rec = null;
                try
                {
                    QueryManager qm = new QueryManager();
                    qm.SimpleTableName = "@DORBEFEN_BOM16";
                    qm.SetSimpleResultFields(new string[] { "U_HasCycles", "U_CycleCap", "U_NrOfResources", "U_QueueRate", "U_SetupRate", "U_RunRate", "U_StockRate", "U_QueueTime", "U_SetupTime", "U_RunTime", "U_StockTime" });
                    qm.SetSimpleWhereFields(new string[] { "U_BomCode", "U_RevCode", "U_RtgOprCode", "U_RtgCode", "U_OprCode" });
                    // The first query matches all five keys exactly. The values are passed in the
                    // same order as the where fields.
                    rec = qm.ExecuteSimpleParameters(string.Empty, U_BomCode, U_RevCode, Convert.ToInt32(U_RtgOprCode), U_RtgCode, U_OprCode);
                    bool searchForAl = true;
                    // When no row matches all five keys, the first recordset's memory is released
                    // and the query is rerun by operation code alone, so every row for that
                    // operation becomes a result.
                    if (rec.RecordCount == 0)
                    {
                        rec.CleanMemory();
                        qm.SetSimpleWhereFields(new string[] { "U_OprCode" });
                        rec = qm.ExecuteSimpleParameters(string.Empty, U_OprCode);
                    }
                    // From here on, rec is the fallback recordset if one was run. The finally
                    // block releases whichever recordset is current, even when a row fails to
                    // convert.
                    for (int i = 0; i < rec.RecordCount; i++)
                    {
                        ManufacturingOrderResources resources = new ManufacturingOrderResources();
                        // U_HasCycles is a Y/N flag; any value other than "Y" counts as no cycles.
                        resources.HasCycles = rec.Fields.Item("U_HasCycles").Value == "Y";
                        resources.CycleCapacity = rec.Fields.Item("U_CycleCap").Value;
                        if (searchForAl)
                        {
                            resources.NumberOfResources = rec.Fields.Item("U_NrOfResources").Value;

                        }
                        else
                        {
                            resources.NumberOfResources = 1;
                        }
                        // Each rate code goes through GEtRateType, so an unknown code becomes
                        // FixedHours.
                        resources.QueueRateType = GEtRateType(rec.Fields.Item("U_QueueRate").Value);
                        resources.SetupRateType = GEtRateType(rec.Fields.Item("U_SetupRate").Value);
                        resources.RunRateType = GEtRateType(rec.Fields.Item("U_RunRate").Value);
                        resources.StockRateType = GEtRateType(rec.Fields.Item("U_StockRate").Value);
                        resources.QueueValue = rec.Fields.Item("U_QueueTime").Value;
                        resources.SetupValue = rec.Fields.Item("U_SetupTime").Value;
                        // The resource type is set to Machine for every row, whatever the table
                        // holds.
                        resources.RscType = ResourceType.Machine;
                        resources.RunValue = rec.Fields.Item("U_RunTime").Value;
                        resources.StockValue = rec.Fields.Item("U_StockTime").Value;
                        ret.Add(resources);
                        rec.MoveNext();
                    }


                }
                finally { rec?.CleanMemory(); }
                return ret;
            }
            catch (Exception ex)
            {

                throw ;
            }
        }
        /// <summary>
        /// Entry point for request-reply messages. response is assigned a new Response at the
        /// start, so the caller gets an object back whenever this method returns. If handling
        /// fails, the error is registered and shown and ResponseObject stays unset; the same
        /// happens for other senders or unhandled event types.
        /// </summary>
        public void ResponseMessageRecived(object obj, Message e, out Response response)
        {
            Response localResponse;
            try
            {
                Message m = e;
                response = localResponse = new Response();
                try
                {
                    if (m.EventSender == GantActiveXSouceType)
                    {
                        if (m.EventType == GetAlternativeResourcesType)
                        {
                            Exception bgError = null;
                            // GetAlternativeResources runs on its own thread, and this thread
                            // waits for it with Join, so the request stays synchronous for the
                            // sender. The result travels through the Response field and any
                            // exception through bgError. The exception is rethrown here, wrapped
                            // with the same message, so the catch below registers it.
                            Thread bgThread = new Thread(new ThreadStart(() => {
                                try
                                {
                                    Response = GetAlternativeResources(e.Parameters);
                                }
                                catch (Exception bgEx)
                                {
                                    bgError = bgEx;
                                }
                            }));
                            bgThread.Start();
                            bgThread.Join();
                            if (bgError != null)
                                throw new Exception(bgError.Message, bgError);
                            // The alternative resources are wrapped in a SchedulingDataPackage and
                            // sent back in its serialized form.
                            var package = new SchedulingDataPackage();
                            package.AlternativeResources = Response;
                            localResponse.ResponseObject = package.Serialize();
                        }
                        else if (m.EventType == GetResourceAvalibilityData)
                        {
                            // On failure, SendOverloadResourceData returns an empty package, so a
                            // reply is sent even then. The group branch below has no such fallback
                            // and ends in the catch.
                            localResponse.ResponseObject = this.SendOverloadResourceData(m).Serialize();
                        }
                        else if (m.EventType == GetResourceGroupAvalibilityData)
                        {
                            localResponse.ResponseObject = this.SendOverloadResourceGroupData(m).Serialize();
                        }
                        else if (m.EventType == "GetAdditionalTaskData")
                        {
                            // NewRscCode, MorDocEntry and RscLineNum pick the manufacturing order
                            // line and the resource to look up; the order and line numbers must
                            // convert to int. The resulting AdditionalTaskData list is serialized
                            // with Json.NET, not as a SchedulingDataPackage.
                            var RscCode = e.Parameters["NewRscCode"].ToString();
                            var MorDocEntry = Convert.ToInt32(e.Parameters["MorDocEntry"]);
                            var RscLineNum = Convert.ToInt32(e.Parameters["RscLineNum"]);
                            var data = new List<CylaLia.ProcessForce.API.Scheduling.Gantt.AdditionalTaskDataElem>();
                            data = SchedulingTools.GetExtendedInformation(string.Empty, (int)MorDocEntry, (int)RscLineNum, RscCode).AdditionalTaskData;
                            localResponse.ResponseObject = JsonConvert.SerializeObject(data);

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every failure in the branches above is reported with this same message text,
                    // whatever the event type.
                    ExceptionHandler.RegisterErrorAndDisplay("Open Form From Gantt Chart Failed", true, ex);
                }


            }
            catch (Exception ex)
            {
                throw;
            }

        }
        /// <summary>
        /// Reschedules one manufacturing order and pushes the result to the Gantt control on the
        /// form. The order is loaded by DocEntry and scheduled, then converted to the control's
        /// exchange format together with PDC tasks, its sales order data and its task statuses. The
        /// additional-data dictionary passed in is empty. Any exception is rethrown, wrapped with
        /// the same message.
        /// </summary>
        private void GetRescheduledMOR(Message e)
        {
            try
            {
                CylaLia.ProcessForce.API.Scheduling.ScheduleManager schedulingManager;
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_ReschedulingCall"), BoMessageTime.bmt_Medium, false);
                string DocEntry = e.Parameters["DocEntry"].ToString();
                schedulingManager = new CylaLia.ProcessForce.API.Scheduling.ScheduleManager(string.Empty);

                CylaLia.ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrder mOR = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ManufacturingOrder);

                mOR.GetByKey(DocEntry);
                schedulingManager.Schedule(mOR, true, true);

                var additionalData = new Dictionary<string, CylaLia.ProcessForce.API.Scheduling.Gantt.ExctendedInformations>();
                var activities = GantDataPreparer.GetPDCTasks();
                var salesOroders = GantDataPreparer.GetSalesOrderData(new int[] { mOR.DocEntry });

                // DocEntry must parse as an integer here, because Int32.Parse throws otherwise.
                var taskStatuses = TaskStatusHelper.GetTaskStatusForMors(string.Empty, new int[] { Int32.Parse(DocEntry) });
                Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder manufacturingOrder = GantDataPreparer.getMor(mOR, additionalData, salesOroders, taskStatuses);
                SchedulingDataPackage schedulingDataPackage = new SchedulingDataPackage();

                var FormUid = e.Parameters["FormUID"].ToString();
                // The scheduled order object is kept in FormDataHolder under the trimmed form UID,
                // keyed by the trimmed DocEntry. Code that reads it later must use the same
                // trimmed values.
                FormDataHolder.SetResource(FormUid.Trim(), DocEntry.Trim(), mOR);
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                // A form in OK mode is switched to update mode, marking it as having changes;
                // forms in any other mode are left as they are.
                if(form.Mode == BoFormMode.fm_OK_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                // The control is the object inside the form's "gantt" ActiveX item, cast to the
                // Gantt control type.
                var control = (form.Items.Item("gantt").Specific as ActiveX).Object as CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms.GantXControl;

                // The package carries exactly one order, the one just rescheduled.
                schedulingDataPackage.ManufacturingOrders = new List<Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder>(new Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder[] { });



                schedulingDataPackage.ManufacturingOrders.Add(manufacturingOrder);


                var itemA = schedulingDataPackage.Serialize();

                // Pos from the message is converted to a short and passed, with the serialized
                // package, to the control's Reschedule.
                control.Reschedule(itemA,(short) Convert.ToInt16(e.Parameters["Pos"]));
                

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

    }
}
