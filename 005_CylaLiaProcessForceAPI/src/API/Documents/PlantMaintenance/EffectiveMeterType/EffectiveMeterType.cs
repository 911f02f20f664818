/*
 * Binds the effective meter type user-defined object, DORBEFEN_EMType over header table
 * DORBEFEN_OEMT, to the bean base class. The constructor only passes the token to the base, and
 * each property reads and writes through the base's Get and Set with no checks or defaults of its
 * own.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.EffectiveMeterType
{
    [UDOObject(ObjectTypes.EffectiveMeterType, ObjectTypes.otEffectiveMeterType)]
    public class EffectiveMeterType : UDOBean, IEffectiveMeterType
    {

        public EffectiveMeterType(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_EMType"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OEMT"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_TypeName { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Typed with the meter reading's EntryType enum, the same type the maintainable item's
        /// effective meter lines use for their U_EntryType.
        /// </summary>
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryType U_EntryType { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryType>(); } set { Set(value); } }
        public string U_MeterUnit { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterUnitName { get { return Get<string>(); } set { Set(value); } }
    }
}
