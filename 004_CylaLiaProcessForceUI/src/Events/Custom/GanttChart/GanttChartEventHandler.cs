/*
 * Intercepts the close of the gantt chart form and finishes it in two passes, keyed on the
 * Internal flag. On the first pass the close is cancelled. A background thread then reads the
 * resource hour rates from the embedded ActiveX gantt control, ends any debug collection, sets
 * Internal and closes the form again. The second pass clears the flag, releases the control on an
 * STA thread and closes the parent form whose UID the form stores. Helpers store a per-user
 * resource width through a general service and translate rate types between representations.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    [EnableEvent("DORBEFEN_GanttChart")]
    internal partial class GanttChartEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnFormCloseBefore(string FormUID,ref PItemEvent itemEvent)
        {
            // Internal is false for a close started by the user, so the control's data is read
            // first and the close is repeated later from the worker thread.
            if (!Internal)
            {
                //close gantt form
                var form = itemEvent.CurrentForm;

                // The worker runs after this handler has returned, so the close it issues comes
                // back through this handler with Internal already true.
                System.Threading.Thread t = new System.Threading.Thread(delegate()
                {
                    try
                    {

                        // The gantt control sits in the ActiveX item with UID "gantt"; Specific
                        // gives the ActiveX wrapper and its Object gives the hosted control.
                        Item item = form.Items.Item("gantt");
                        SAPbouiCOM.ActiveX ocx = item.Specific;

                        GantXControl ctrl = ocx.Object;

                        ctrl.GetResourceHourRate();

                        if (CylaLia.Core.Diagnostics.DiagnosticManager.IsDebugSessionActive())
                            ctrl.StopDebugCollecting();

                    }
                    catch (System.Exception)
                    {
                        // Returning from the catch still runs the finally block, so a failure
                        // while reading the control still sets Internal and closes the form.
                        return;
                    }
                    finally
                    {
                        Internal = true;
                        // Exceptions from the repeated Close are swallowed here because an
                        // exception escaping a worker thread would end the process.
                        try
                        {
                            form.Close();
                        }
                        catch
                        {

                        }
                    }
                });

                t.Start();
                // Cancels the user's close so the form stays open until the worker has read the
                // control and closed it itself.
                SetBubbleEvent(false);
                return;
            }

            //close internal GanttChart Form
            Internal = false;

            // Reached when the worker repeats the close; the flag is already reset, so a later
            // close of a gantt form starts again at the first pass.
            var pForm = itemEvent.CurrentForm;
            var item2 = pForm.Items.Item("gantt");

            SAPbouiCOM.ActiveX ocx1 = item2.Specific;
            GantXControl gantt1 = ocx1.Object;

            System.Threading.Thread t1 = new System.Threading.Thread(delegate () 
            {

               Memory.ReleaseComObject(ocx1);

            });

            // SetApartmentState must be called before Start, otherwise it throws, so the release
            // thread is set to STA first.
            t1.SetApartmentState(ApartmentState.STA);
            t1.Start();

            // The parent form's UID is kept in the "parentUid" user data source of this form.
            var parentFormUID = pForm.DataSources.UserDataSources.Item("parentUid").ValueEx;
            ConnectionHolder.Application.Forms.Item(parentFormUID).Close();
        }

        private void SaveResourceWidth(double width)
        {
            // Invariant culture keeps the decimal point fixed; for example, 12.5 is stored as
            // "12.5" even where the user's culture would write "12,5".
            string val = width.ToString(System.Globalization.CultureInfo.InvariantCulture);

            QueryManager pQ = new QueryManager();

            pQ.SimpleTableName = "@DORBEFEN_OUST";

            pQ.SetSimpleResultFields(new[]
             {
                 "Code"
             });

            pQ.SetSimpleWhereFields(new[]
            {
                "U_UserSign",
                "U_Settting"
            });

            SAPbobsCOM.CompanyService oCoS;
            SAPbobsCOM.GeneralService oGS;

            string docEntry;

            // Looks up the resource width row of the current user; an empty docEntry below means
            // no such settings row exists yet.
            using (var r = pQ.ExecuteSimpleParameters(string.Empty, ConnectionHolder.Company.UserSignature, "ResHourWidth"))
            {
                if (r.RecordCount == 0)
                {
                    docEntry = string.Empty;
                }
                else
                {
                    docEntry = r.Fields.Item(0).Value;
                }
            }

            // The company service and general service obtained here are released in the finally
            // block, even when Add or Update throws.
            oCoS = ConnectionHolder.GetCompany().GetCompanyService();

            oGS = oCoS.GetGeneralService("DORBEFEN_USERSETT");

            try
            {
                GeneralData oData;

                //new
                if (string.IsNullOrEmpty(docEntry))
                {
                    // New row: a fresh general data object gets a Code generated for table
                    // DORBEFEN_OUST, because no existing Code was found.
                    oData = oGS.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);

                    var l = new CylaLia.Core.DI.Tools.CodeGenerator("DORBEFEN_OUST");

                    oData.SetProperty("Code", l.GenerateCode());
                }
                else
                {
                    // Existing row: it is loaded by its Code so that Update overwrites that record
                    // instead of adding a second settings row for the same user.
                    GeneralDataParams oParams = oGS.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams) as GeneralDataParams;

                    oParams.SetProperty("Code", docEntry);

                    oData = oGS.GetByParams(oParams);
                }
                // The same fields are set for both add and update, so an existing row gets its
                // user and setting keys rewritten unchanged and only U_Value takes a new value.
                oData.SetProperty("U_Settting", "ResHourWidth");
                oData.SetProperty("U_UserSign", ConnectionHolder.Company.UserSignature);
                oData.SetProperty("U_Value", val);

                if (string.IsNullOrEmpty(docEntry))
                {
                    oGS.Add(oData);
                }
                else
                {
                    oGS.Update(oData);
                }
            }
            finally
            {
                Memory.ReleaseComObject(oCoS);
                Memory.ReleaseComObject(oGS);
            }
        }

        /// <summary>
        /// Maps chart rate codes to chart rate types; unknown, empty or null codes fall back to
        /// FixedHours.
        /// </summary>
        private RateType GEtRateType(string str)
        {
            switch (str)
            {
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
            }

            return RateType.FixedHours;
        }

        /// <summary>
        /// Maps the chart rate type to the business-layer rate type; unmapped values fall back to
        /// PiecesPerHour, not FixedHours.
        /// </summary>
        private CylaLia.ProcessForce.API.Enumerators.RateType GEtRateType(Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType str)
        {
            switch (str)
            {
                // The unqualified RateType in these labels is the chart enum imported by the
                // ExchangeData using, the parameter's own type. Each case returns the API member
                // of the same name.
                case RateType.FixedSeconds:

                    return CylaLia.ProcessForce.API.Enumerators.RateType.FixedSeconds;

                case RateType.FixedHours:

                    return CylaLia.ProcessForce.API.Enumerators.RateType.FixedHours;

                case RateType.FixedMinutes:

                    return CylaLia.ProcessForce.API.Enumerators.RateType.FixedMinutes;

                case RateType.PiecesPerMinute:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.PiecesPerMinute;

                case RateType.PiecesPerHour:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.PiecesPerHour;

                case RateType.PiecesPerSecond:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.PiecesPerSecond;

                case RateType.SecondsPerPiece:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.SecondsPerPiece;
                case RateType.MinutesPerPiece:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.MinutesPerPiece;

                case RateType.HoursPerPiece:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.HoursPerPiece;

                default:
                    return CylaLia.ProcessForce.API.Enumerators.RateType.PiecesPerHour;
            }
        }

        private DateTime GetDateTime(DateTime date, DateTime time)
        {
            // Takes year, month and day from date and hour and minute from time, with seconds and
            // milliseconds set to zero. For example, a time of 14:37:52 becomes 14:37:00 on date's
            // day, with DateTimeKind Unspecified.
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, 0);
        }
        [Log]
        public void SaveManufacturingOrdersToDatabase(SchedulingDataPackage package)
        {

        }
    }
}
