/*
 * Binds the qualification bean to its UDO code and header table, and hands the constructor's token
 * straight to the base class. Each of the six fields goes through the base class's generic Get and
 * Set with no field name passed, matching the fields IPMQualification declares one for one.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Qualification
{
    [UDOObject(ObjectTypes.PFPMQualification)]
    public class PMQualification : UDOBean, IPMQualification
    {

        public PMQualification(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Qualifctn"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OQLF"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_Class { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_Active and U_TrainingRecord are YesNoType flags, so they take enum members rather than
        /// bool values, both when set and when compared.
        /// </summary>
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Active { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_TrainingRecord { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }
}
