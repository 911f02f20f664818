using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading
{
    [UDOObject(ObjectTypes.MeterReading, ObjectTypes.MeterReadings, ObjectTypes.MeterRead, ObjectTypes.MaintenanceMeterReading, ObjectTypes.OT_METER_READING, ObjectTypes.PhysicalMeterReading)]
    public class MeterReading : UDOBean, IMeterReading
    {
        private readonly MeterReadingInheritences inheritences;

        public MeterReading(string token) : base(token)
        {
            inheritences = RegisterChild(new MeterReadingInheritences(this), "Inheritences");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_MeterRead"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OMRD"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }

        public IMeterReadingInheritences Inheritences
        {
            get { return inheritences; }
        }
    }

    public class MeterReadingInheritences : ChildBeans<IMeterReadingInheritences>, IMeterReadingInheritences
    {
        public MeterReadingInheritences(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MRD1"; }
        }

        public string U_MICode { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterType { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterUnit { get { return Get<string>(); } set { Set(value); } }
        public string U_Inherited { get { return Get<string>(); } set { Set(value); } }
    }
}
