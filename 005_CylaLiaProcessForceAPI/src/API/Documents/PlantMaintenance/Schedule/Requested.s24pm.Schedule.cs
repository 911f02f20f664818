// Members the PM schedule screen's handlers (ScheduleEventHandler.14, .6.2, .7.2) call and no file of
// the first commit holds, written from those callers and the schedule's tables (DORBEFEN_OPMS/PMS1).
using System;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule
{
    public partial interface ISchedule
    {
        /// <summary>Throws when the header's frequency or warning is negative or the warning is longer than the frequency.</summary>
        void CheckFrequencyWarningConstraints();

        /// <summary>Throws when the header's meter interval or warning is negative or the warning is above the interval.</summary>
        void CheckMeterWarningConstraints();
    }

    public partial interface IScheduleServicedMIs
    {
        DateTime U_CurrentTriggerDate { get; set; }
        DateTime U_CurrentTriggerTime { get; set; }
        DateTime U_LastTriggerDate { get; set; }
        DateTime U_LastTriggerTime { get; set; }
        double U_LastTriggerValue { get; set; }
        DateTime U_LastServiceEndDate { get; set; }
        DateTime U_LastServiceEndTime { get; set; }
        double U_LastServiceEndValue { get; set; }
        string U_TriggeredBy { get; set; }

        /// <summary>The same checks as the header's, on the current line.</summary>
        void CheckFrequencyWarningConstraints();
        void CheckMeterWarningConstraints();

        /// <summary>
        /// The required date is the starting date and time plus one frequency (PerformEvery of its type),
        /// the trigger date that less the warning. With SetInitDate the starting date is first set
        /// to the last service's end, or to now when there was none.
        /// </summary>
        void CalculateTriggerAndRequredDate(bool SetInitDate);

        /// <summary>The trigger date and time: the required date and time less the frequency warning.</summary>
        void CalculateCurrentTriggerDate();

        /// <summary>The meter counterpart: required value = starting value + interval; SetInitValue starts from the last service's end value.</summary>
        void CalculateTriggerAndRequredMeterValue(bool SetInitValue);

        /// <summary>The trigger value: the required meter value less the meter warning.</summary>
        void CalculateCurrentTriggerMeterValue();
    }

    public partial class Schedule
    {
        public void CheckFrequencyWarningConstraints()
        {
            ScheduleServicedMIs.CheckFrequency(U_PerformEvery, U_PerformEveryType, U_FreqWarning, U_FreqWarningType);
        }

        public void CheckMeterWarningConstraints()
        {
            ScheduleServicedMIs.CheckMeter(U_MeterInterval, U_MeterWarning);
        }
    }

    public partial class ScheduleServicedMIs
    {
        public DateTime U_CurrentTriggerDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_CurrentTriggerTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_LastTriggerDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_LastTriggerTime { get { return Get<DateTime>(); } set { Set(value); } }
        public double U_LastTriggerValue { get { return Get<double>(); } set { Set(value); } }
        public DateTime U_LastServiceEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_LastServiceEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public double U_LastServiceEndValue { get { return Get<double>(); } set { Set(value); } }
        public string U_TriggeredBy { get { return Get<string>(); } set { Set(value); } }

        public void CheckFrequencyWarningConstraints()
        {
            CheckFrequency(U_PerformEvery, U_PerformEveryType, U_FreqWarning, U_FreqWarningType);
        }

        public void CheckMeterWarningConstraints()
        {
            CheckMeter(U_MeterInterval, U_MeterWarning);
        }

        public void CalculateTriggerAndRequredDate(bool SetInitDate)
        {
            if (SetInitDate)
            {
                DateTime start = U_LastServiceEndDate != default(DateTime) ? U_LastServiceEndDate.Date + U_LastServiceEndTime.TimeOfDay : DateTime.Now;
                U_StartingDate = start.Date;
                U_StartingTime = start;
            }
            if (U_StartingDate == default(DateTime))
                return;
            DateTime required = AddPeriod(U_StartingDate.Date + U_StartingTime.TimeOfDay, U_PerformEvery, U_PerformEveryType);
            U_RequiredDate = required.Date;
            U_RequiredTime = required;
            CalculateCurrentTriggerDate();
        }

        public void CalculateCurrentTriggerDate()
        {
            if (U_RequiredDate == default(DateTime))
                return;
            DateTime trigger = AddPeriod(U_RequiredDate.Date + U_RequiredTime.TimeOfDay, -U_FreqWarning, U_FreqWarningType);
            U_CurrentTriggerDate = trigger.Date;
            U_CurrentTriggerTime = trigger;
        }

        public void CalculateTriggerAndRequredMeterValue(bool SetInitValue)
        {
            if (SetInitValue)
                U_StartingValue = U_LastServiceEndValue;
            U_RequiredMeterValue = U_StartingValue + U_MeterInterval;
            CalculateCurrentTriggerMeterValue();
        }

        public void CalculateCurrentTriggerMeterValue()
        {
            U_CurrentTriggerValue = U_RequiredMeterValue - U_MeterWarning;
        }

        /// <summary>The moment plus count units of the type's code (Min, Hour, Day, Mon, Year; 001's valid values).</summary>
        internal static DateTime AddPeriod(DateTime moment, int count, string type)
        {
            switch (type)
            {
                case "Min": return moment.AddMinutes(count);
                case "Hour": return moment.AddHours(count);
                case "Day": return moment.AddDays(count);
                case "Year": return moment.AddYears(count);
                default: return moment.AddMonths(count);
            }
        }

        internal static void CheckFrequency(int every, string everyType, int warning, string warningType)
        {
            if (every < 0 || warning < 0)
                throw new ArgumentException("The frequency and its warning cannot be negative.");
            DateTime start = DateTime.Today;
            if (AddPeriod(start, warning, warningType) > AddPeriod(start, every, everyType))
                throw new ArgumentException("The frequency warning cannot be longer than the frequency.");
        }

        internal static void CheckMeter(double interval, double warning)
        {
            if (interval < 0 || warning < 0)
                throw new ArgumentException("The meter interval and its warning cannot be negative.");
            if (warning > interval)
                throw new ArgumentException("The meter warning cannot be above the meter interval.");
        }
    }
}
