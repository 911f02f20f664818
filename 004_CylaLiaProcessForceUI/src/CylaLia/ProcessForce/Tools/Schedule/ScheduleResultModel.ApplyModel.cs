/*
 * Part of ScheduleResultModel that adjusts a SAP Business One form to the model's Mode and turns
 * date and time text into DateTime values. ApplyModelOnForm dispatches on Mode, and Preview
 * disables the form's "Ok" item. The GetDate overloads parse either given strings or the form's
 * StartDate and StartTime user data sources, with a 24-hour or 12-hour pattern chosen by
 * dateTimeFormattingInfo.h24. SetAttachedProperty writes into the per-order property dictionary,
 * which must already hold that order.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using SAPbouiCOM;
using System;
using System.Globalization;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    partial class ScheduleResultModel
    {
        public void SetAttachedProperty(IManufacturingOrder mor, string PropertyName, object Value)
        {
            // Only orders already keyed in AttachedProperties can take values, and an unknown
            // order throws. The indexer then adds the property name or overwrites its value.
            if (!this.AttachedProperties.ContainsKey(mor))
                throw new Exception("Cannot Find obect");
            this.AttachedProperties[mor][PropertyName] = Value;
        }

        internal void ApplyModelOnForm(Form frm)
        {
            // Any Mode not listed leaves the form unchanged.
            switch (this.Mode)
            {

                case Mode.SemiCreationAdd:
                    ApplySemiCreationAddModel(frm);
                    break;
                case Mode.SemiCreationUpdate:
                    ApplySemiCreationUpdateModel(frm);
                    break;
                case Mode.Preview:
                    ApplyPreviewModel(frm);
                    break;
            }
        }

        void ApplyPreviewModel(Form frm)
        {
            frm.Items.Item("Ok").Enabled = false;
        }

        public DateTime GetDate(string date, string time)
        {
            string formatExpression;
            DateTime dateTime;
            try
            {
                bool is24Hours = dateTimeFormattingInfo.h24;
                // In 12-hour mode the time must carry an invariant AM/PM designator, so "2:05PM"
                // parses to 14:05, while "14:05" would fail.
                formatExpression = (dateTimeFormattingInfo.h24) ? "yyyyMMdd HH:mm" : "yyyyMMdd h:mmtt";
                dateTime = DateTime.ParseExact(string.Format("{0} {1}", date, time), formatExpression,System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                // Any parse failure, including empty input, returns DateTime.MinValue instead of
                // throwing, so callers must test for that value.
                dateTime = DateTime.MinValue;
            }
            return dateTime;
        }
        public DateTime GetDate(Form frm)
        {
            string formatExpression;
            DateTime dateTime;
            try
            {
                bool is24Hours = dateTimeFormattingInfo.h24;
                SAPbouiCOM.UserDataSources uhs = frm.DataSources.UserDataSources;
                string date = uhs.Item("StartDate").ValueEx.Trim();
                string time = uhs.Item("StartTime").Value.Trim();
                formatExpression = (dateTimeFormattingInfo.h24) ? "yyyyMMdd HH:mm" : "yyyyMMdd h:mmtt";
                dateTime = DateTime.ParseExact(string.Format("{0} {1}", date, time), formatExpression, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                dateTime = DateTime.MinValue;
            }
            return dateTime;
        }

        void ApplySemiCreationAddModel(Form frm)
        {

        }

        void ApplySemiCreationUpdateModel(Form frm)
        {

        }

        /// <summary>
        /// Keeps the calendar day of date and only the hour and minute of time, so a time of
        /// 08:45:30 gives that day at 08:45 and drops the seconds.
        /// </summary>
        DateTime GetDate(DateTime date, DateTime time)
        {
            DateTime newDate = date.Date;
            newDate = newDate.AddHours(time.Hour);
            return newDate.AddMinutes(time.Minute);
        }

    }
}
