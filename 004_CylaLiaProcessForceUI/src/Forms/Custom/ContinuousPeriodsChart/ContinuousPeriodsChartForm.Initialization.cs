/*
 * Draws a chart of the periods of a capacity calendar in an ActiveX control. A static dictionary
 * maps each chart form's UniqueID to the UID of the source calendar form. Before this form loads,
 * a caller must store the source UID under the "Temp" key, and InitializeForm moves that entry to
 * the new form's UniqueID. The method then loads a calendar document from the source form and
 * sorts its periods. It passes those periods to the control and sets the start and end labels.
 */
using System;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms.FormRemarks;
using CylaLia.Core.Connection;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.CapacityCalendarControl;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart
{
    [LoadForm("UI/Forms/Custom/ContinuousPeriodsChart/DORBEFEN_ContinuousPeriodsChartForm.xml", new string[] { "ConPerChart" }, RequiredLicenceType.CE, RequiredLicenceType.Partner)]
    partial class ContinuousPeriodsChartForm : AbstractFormInitializer
    {
        #region Constatns
        internal class Controls
        {

        }
        

        #endregion

        #region Consturctor
        // The static constructor creates the dictionary once. The public setter can replace it
        // later.
        static ContinuousPeriodsChartForm()
        {
            capacityCalendarFormUids = new Dictionary<string, string>();
        }

        public ContinuousPeriodsChartForm(Application application) : base(application)
        {

        }

        #endregion

        #region Override methods
        public override void InitializeForm(Form form)
        {

            // Only one "Temp" entry can wait at a time. If this form's UniqueID is already a key,
            // Add throws an ArgumentException.
            if (capacityCalendarFormUids.ContainsKey("Temp"))
            {
                var value = capacityCalendarFormUids["Temp"];
                capacityCalendarFormUids.Remove("Temp");
                capacityCalendarFormUids.Add(form.UniqueID, value);
            }
            else
            {
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ContinuousPeriodsChartNoDataDuringInitializationError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                form.Close();
                return;
            }
            // The document is created with an empty key and gets its data from the source form
            // found through the mapped UID.
            var cc =UdoFactoryClass.CreateDocument("", ObjectTypes.CapacityCalendar) as ICapacityCalendar;
            cc.LoadFromForm(ConnectionHolder.Application.Forms.Item(CapacityCalendarFormUids[form.UniqueID]));
            CapacityCalendarSorter calendarSorter = new CapacityCalendarSorter(cc);
            List < CapacityCalendarPeriod > periodsList = calendarSorter.GetSortedPeriods();
            // ClassID is set before Object is read, so the control is created before the cast to
            // CapacityCalendar.
            var box = form.Items.Item("activex").Specific as ActiveX;
            CapacityCalendarControl.CapacityCalendar capacityCalendar = null;
            if (box != null)
            {
                box.ClassID = "ct.pf.periods.control";
                capacityCalendar = box.Object as CapacityCalendarControl.CapacityCalendar;
            }

            if (capacityCalendar == null)
                return;
            // This entry goes in ahead of the periods, with availability 100.00 and both dates
            // taken from GetCompanyDateTime("").
            capacityCalendar.Add2(new object[] { 100.00, ConnectionHolder.GetCompanyDateTime(""), ConnectionHolder.GetCompanyDateTime("") });
            foreach (var period in periodsList)
            {
                // Periods whose availability is exactly 0.00 are not drawn.
                if(period.Availability!= 0.00)
                    capacityCalendar.Add2(new object[] { period.Availability, period.StartDate, period.EndDate });
            }



            // The labels are set only when the control was obtained and the sorted list has at
            // least one period.
            if (periodsList.Count == 0)
                return;
            (form.Items.Item("startLbl").Specific as StaticText).Caption = periodsList[0].StartDate.ToString();
            (form.Items.Item("endLbl").Specific as StaticText).Caption = periodsList[periodsList.Count-1].EndDate.ToString();

        }
        #endregion
        public static Dictionary<string, string> CapacityCalendarFormUids { get => capacityCalendarFormUids; set => capacityCalendarFormUids = value; }
    }
}
