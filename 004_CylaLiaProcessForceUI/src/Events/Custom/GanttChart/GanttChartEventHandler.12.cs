/*
 * Handles the Gantt chart form's close, its resource chooser and its rate-type conversions.
 * Closing the form happens in two passes that share the Internal flag. The first pass cancels the
 * close, calls the ActiveX control's GetResourceHourRate on a background thread, then sets
 * Internal and closes the form again. The second pass clears the flag, releases the control and
 * closes the parent form. Other helpers store a per-user resource width setting through the
 * company's general service, and map rate-type codes from string to exchange enum to API enum.
 */
using CylaLia.Core.UI.Events;
using System;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using SAPbobsCOM;
using CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms;
using CylaLia.ProcessForce.UI.Forms.Custom.GanttChart;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;

using ORSC = CylaLia.ProcessForce.Scheduling.API.Classes.Resource;
using ORRS = CylaLia.ProcessForce.Scheduling.API.Classes.ResourceRequirement;
using ORRG = CylaLia.ProcessForce.Scheduling.API.Classes.RealResourceGroup;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    partial class GanttChartEventHandler : ApplicationItemEvent
    {

        public override void OnFormCloseBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Internal is false for a close the user starts and true only for the close reissued
            // from the background thread below.
            if (!this.Internal)
            {
                var form = itemEvent.CurrentForm;
                // The thread does its work while this handler returns at once, so the form stays
                // open until the thread itself closes it.
                Thread thread = new Thread(() =>
                {
                    try
                    {

                        // Any exception from reading the control is swallowed, so the finally
                        // block still closes the form.
                        Item item = form.Items.Item("gantt");
                        GantXControl control = ((ActiveX)item.Specific).Object;
                        control.GetResourceHourRate();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // This flag must be set before form.Close, because Close raises this
                        // handler again and the second call has to take the else branch instead of
                        // cancelling the close once more.
                        this.Internal = true;
                        try
                        {
                            // Exceptions from the reissued close are also swallowed, since nothing
                            // on this thread could report them.
                            form.Close();
                        }
                        catch
                        {
                        }
                    }

                });
                thread.Start();
                // This cancels the close now in progress; the thread started above reissues it.
                SetBubbleEvent(false);
            }
            else
            {
                // The flag is reset so that a later close on this handler goes through the first
                // pass again.
                this.Internal = false;
                var form = itemEvent.CurrentForm;
                Item item = form.Items.Item("gantt");
                ActiveX activeX = (ActiveX)item.Specific;
                GantXControl control = activeX.Object;
                // The ActiveX wrapper is released on a new single-threaded-apartment thread rather
                // than on the event thread.
                Thread thread = new Thread(() =>
                {
                    Memory.ReleaseComObject(activeX);
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                // The parentUid user data source holds the UID of another form, so closing the
                // Gantt form also closes that form.
                var parentUid = form.DataSources.UserDataSources.Item("parentUid").ValueEx;
                CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentUid).Close();
            }
        }

        /// <summary>
        /// Saves the width as the "ResHourWidth" setting row for the current user signature. It
        /// updates the row found by the lookup below, or adds a new row when the lookup finds none.
        /// </summary>
        private void SaveResourceWidth(double width)
        {
            // The invariant culture makes 12.5 always become "12.5", never "12,5", whatever the
            // thread's culture is.
            var sWidth = width.ToString(CultureInfo.InvariantCulture);
            var qr = new QueryManager();
            qr.SimpleTableName = "@DORBEFEN_OUST";
            qr.SetSimpleResultFields("Code");
            qr.SetSimpleWhereFields("U_UserSign", "U_Settting");
            string code;
            // The user's resource width row; only the first matching Code is used.
            using (var rs = qr.ExecuteSimpleParameters("", ConnectionHolder.Company.UserSignature, "ResHourWidth"))
            {
                // No matching row leaves code empty, and that empty code selects the add path
                // further down.
                if (rs.RecordCount == 0)
                    code = string.Empty;
                else
                {
                    code = rs.Fields.Item(0).Value;
                }
            }

            var srv = ConnectionHolder.GetCompany("").GetCompanyService();
            var gs = srv.GetGeneralService("DORBEFEN_USERSETT");
            try
            {
                GeneralData data;
                // A new record starts from an empty data interface, with its Code taken from a
                // CodeGenerator over the same table name.
                if (string.IsNullOrEmpty(code))
                {
                    data = gs.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);
                    var generator = new CodeGenerator("DORBEFEN_OUST");
                    data.SetProperty("Code", generator.GenerateCode(""));
                }
                else
                {
                    // An existing record is first loaded by its Code, so the Update below rewrites
                    // that same row.
                    GeneralDataParams prms = gs.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams) as GeneralDataParams;
                    prms.SetProperty("Code", code);
                    data = gs.GetByParams(prms);
                }
                // The setting name is written on both add and update.
                data.SetProperty("U_Settting", "ResHourWidth");
                data.SetProperty("U_UserSign", ConnectionHolder.Company.UserSignature);
                data.SetProperty("U_Value", sWidth);
                // This repeats the empty-code test from above: Add for a new row, Update for an
                // existing one.
                if (string.IsNullOrEmpty(code))
                {
                    gs.Add(data);
                }
                else
                {
                    gs.Update(data);
                }
            }
            finally
            {
                // Both COM objects are released even when Add or Update throws; the exception
                // still propagates to the caller.
                Memory.ReleaseComObject(srv);
                Memory.ReleaseComObject(gs);
            }
        }

        /// <summary>
        /// Converts short rate codes to the exchange enum; for example "PPH" gives UnitHour.
        /// Unknown, empty or null strings fall to default and give FlatHour.
        /// </summary>
        private CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType GEtRateType(string str)
        {
            switch (str)
            {
                case "FM":
                    return CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FlatMinute;
                case "FS":
                    return CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FlatSecond;
                case "FH":
                    return CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FlatHour;
                case "PPM":
                    return CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.UnitMinute;
                case "PPS":
                    return CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.UnitSecond;
                case "PPH":
                    return CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.UnitHour;
                case "MPP":
                    return CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.MinutePerPart;
                case "SPP":
                    return CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.SecondPerPart;
                case "HPP":
                    return CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.HourPerPart;
                default:
                    return CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FlatHour;
            }
        }
        /// <summary>
        /// Converts the exchange enum to the API enum case by case; any value not listed gives
        /// UnitHour.
        /// </summary>
        private CylaLia.ProcessForce.API.Enumerators.RateType GEtRateType(CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType str)
        {
            switch (str)
            {
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FlatMinute:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.FlatMinute;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FlatSecond:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.FlatSecond;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FlatHour:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.FlatHour;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.UnitMinute:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.UnitMinute;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.UnitSecond:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.UnitSecond;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.UnitHour:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.UnitHour;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.MinutePerPart:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.PPM;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.SecondPerPart:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.HPP;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.HourPerPart:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.SPP;
                default:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.UnitHour;
            }
        }
        /// <summary>
        /// Keeps the date from the first argument and the hour and minute from the second, with
        /// seconds set to zero; a time of 14:35:50 becomes 14:35:00 on the given day.
        /// </summary>
        private DateTime GetDateTime(DateTime date, DateTime time)
        {
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, 0);
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only the CFLRES chooser is handled here; every chooser still reaches the base call
            // at the end.
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFLRES")
            {
                // A null selection returns at once, skipping the base call as well.
                if (itemEvent.CFL_Event.SelectedObjects == null) return;
                SchedulingDataPackage package = new SchedulingDataPackage();
                var dt = itemEvent.CFL_Event.SelectedObjects;
                package.Resources = new List<EResource>();
                // The Code of each selected row is turned into an exchange resource and added to
                // the package.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var val = dt.GetValue("Code", i);
                    package.Resources.Add(GantDataPreparer.GetRessourceExcchangeByCode(val));
                }

                // The control is fetched on the event thread before the task starts, so the task
                // only uses this reference.
                GantXControl c = (itemEvent.CurrentForm.Items.Item("gantt").Specific as ActiveX).Object;
                Task addAlternative = new Task(() =>
                {

                    // The task is started but never awaited, so this handler returns before the
                    // control has the resources, and exceptions thrown inside the task are not
                    // seen here.
                    c.AddAlternativeResources(package.Serialize());

                });
                addAlternative.Start();
            }
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
        }

        public void SaveManufacturingOrdersToDatabase(SchedulingDataPackage package)
        {
        }
    }
}
