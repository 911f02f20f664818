/*
 * Binds the inspection aspect user-defined object, DORBEFEN_InsAspect over header table
 * DORBEFEN_OIAS, to the bean base class. The constructor only hands the token to the base, and
 * every property is a plain pass-through to the base's Get and Set, so this class adds no
 * validation or defaults.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.Aspect
{
    [UDOObject(ObjectTypes.Aspect)]
    public class Aspect : UDOBean, IAspect
    {

        public Aspect(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_InsAspect"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIAS"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.TimeDependencyType U_TimeDependency { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.TimeDependencyType>(); } set { Set(value); } }
        public string U_ClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterUnit { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterUnitName { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Both flags use the shared YesNoType enum rather than bool, the same type the inspection
        /// reading uses for U_Done and U_ConfirmZero.
        /// </summary>
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_OutOfService { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_RandomResult { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }
}
