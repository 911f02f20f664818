/*
 * Maps a capacity calendar onto one header row with two registered child line sets, resources and
 * periods, each a ChildBeans collection given its master bean. The constructor creates both
 * children and registers them under the names "Resources" and "Periods". The get-only properties
 * hand back the fields that keep what RegisterChild returned. Every column property is a thin
 * pass-through to the base Get and Set, which are called here with no column name. Period lines
 * also override which column ties them to the calendar and how they are numbered.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.CapacityCalendar
{
    [UDOObject(ObjectTypes.CapacityCalendar, ObjectTypes.CapacityCalendar_Object)]
    public class CapacityCalendar : UDOBean, ICapacityCalendar
    {
        private readonly CapacityCalendarResources resources;
        private readonly CapacityCalendarPeriods periods;

        public CapacityCalendar(string token) : base(token)
        {
            // The readonly field is assigned once, in the constructor, so Resources returns the
            // same collection for the bean's whole life; the string is the name it is registered
            // under.
            resources = RegisterChild(new CapacityCalendarResources(this), "Resources");
            periods = RegisterChild(new CapacityCalendarPeriods(this), "Periods");
        }

        public override string UDOCode
        {
            // The UDO code and the header table are different names here; each child collection
            // sets its own table through its own TableName.
            get { return "DORBEFEN_CapCalendar"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCAL"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_CalCode { get { return Get<string>(); } set { Set(value); } }

        public ICapacityCalendarResources Resources
        {
            get { return resources; }
        }

        public ICapacityCalendarPeriods Periods
        {
            get { return periods; }
        }
    }

    public class CapacityCalendarResources : ChildBeans<ICapacityCalendarResources>, ICapacityCalendarResources
    {
        public CapacityCalendarResources(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_CAL1"; }
        }

        public string U_CalCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class CapacityCalendarPeriods : ChildBeans<ICapacityCalendarPeriods>, ICapacityCalendarPeriods
    {
        public CapacityCalendarPeriods(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_CAL2"; }
        }

        /// <summary>
        /// U_CalCode is a column that both the header and each period line carry, and it is named
        /// here as the line's object number field.
        /// </summary>
        protected override string ObjectNumberField => "U_CalCode";

        /// <summary>A period saved takes the next period number of its calendar (U_CalPrdCode, unique with the calendar's code).</summary>
        protected internal override void NumberLines()
        {
            base.NumberLines();
            NumberLines("U_CalPrdCode");
        }

        public string U_CalCode { get { return Get<string>(); } set { Set(value); } }
        public int U_CalPrdCode { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_StartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_EndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_EndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public double U_Availability { get { return Get<double>(); } set { Set(value); } }
    }
}
