/*
 * Shows a capacity calendar's periods as a chart in an ActiveX control. Before this form is
 * created, the calling code must store the calendar form's UniqueID in the static
 * CapacityCalendarFormUids under the key "Temp". InitializeForm moves that entry to this chart
 * form's own UniqueID and loads a capacity calendar document from the calendar form. It then sorts
 * the document's periods with CapacityCalendarSorter, feeds them to the control and writes the
 * first start date and last end date into two labels.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.CapacityCalendarControl;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

using T = SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Settings;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart
{
    [LoadForm("DORBEFEN_ConPerChart", "UI/Forms/Custom/ContinuousPeriodsChart/DORBEFEN_ContinuousPeriodsChartForm.xml", new[] { "ConPerChart" }, RequiredLicenceType.Standard, RequiredLicenceType.ProcessForce)]
    class ContinuousPeriodsChartForm : AbstractFormInitializer
    {
        // Shared by every instance of this form. It maps each chart form's UniqueID to the
        // UniqueID of the calendar form it draws, and "Temp" serves as the handoff slot for a
        // chart that is still being created.
        public static Dictionary<string, string> CapacityCalendarFormUids { get; set; } = new Dictionary<string, string>();

        public ContinuousPeriodsChartForm(Application application) : base(application)
        {

        }

        public override void InitializeForm(T.Form form)
        {
            try
            {
                // Without a handoff entry there is no calendar to read. The form then reports a
                // translated error on the status bar and closes itself.
                if (CapacityCalendarFormUids.ContainsKey("Temp"))
                {
                    string calFormUid = CapacityCalendarFormUids["Temp"];
                    CapacityCalendarFormUids.Remove("Temp");
                    // Dictionary.Add throws an ArgumentException if this UniqueID is already a
                    // key.
                    CapacityCalendarFormUids.Add(form.UniqueID, calFormUid);
                }
                else
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ContinuousPeriodsChartNoDataDuringInitializationError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    form.Close();
                    return;
                }

                // The document is created with an empty key and then filled from the calendar form
                // whose UniqueID was just stored for this chart.
                ICapacityCalendar ccDocument = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                (ccDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(ConnectionHolder.Application.Forms.Item(CapacityCalendarFormUids[form.UniqueID]));

                List<CapacityCalendarPeriod> periods = new CapacityCalendarSorter(ccDocument).GetSortedPeriods();

                var item = form.Items.Item("activex");
                ActiveX activeX = item.Specific as ActiveX;
                CylaLia.ProcessForce.CapacityCalendarControl.CapacityCalendar chartControl = null;

                // ClassID has to be set before Object is read, because it decides which control
                // the item hosts. If the item is not an ActiveX item, or its object is not a
                // CapacityCalendar, the method returns without drawing anything, and the UniqueID
                // mapping stays in place.
                if (activeX != null)
                {
                    activeX.ClassID = "ct.pf.periods.control";
                    chartControl = activeX.Object as CylaLia.ProcessForce.CapacityCalendarControl.CapacityCalendar;
                }
                if (chartControl == null)
                {
                    return;
                }

                // The first entry sent to the control has availability 100, and both its start and
                // end come from the company date-time.
                chartControl.Add2((double)100, ConnectionHolder.GetCompanyDateTime(""), ConnectionHolder.GetCompanyDateTime(""));

                foreach (var period in periods)
                {
                    // Periods with zero availability are not sent to the control. For example,
                    // sorted availabilities of 80, 0 and 50 produce entries for 80 and 50 only.
                    if (period.Availability != 0)
                    {
                        chartControl.Add2(period.Availability, period.StartDate, period.EndDate);
                    }
                }

                // With no periods at all the chart stays empty and the labels are left as they are.
                if (periods.Count == 0)
                {
                    return;
                }
                StaticText startLbl = form.Items.Item("startLbl").Specific as StaticText;
                // The labels use the first and last periods in sorted order, including periods
                // skipped above.
                startLbl.Caption = periods[0].StartDate.ToString();
                StaticText endLbl = form.Items.Item("endLbl").Specific as StaticText;
                endLbl.Caption = periods[periods.Count - 1].EndDate.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal class Controls
        {
        }
    }
}
