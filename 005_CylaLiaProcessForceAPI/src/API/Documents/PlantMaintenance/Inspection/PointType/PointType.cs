/*
 * Binds the inspection point type user-defined object, DORBEFEN_InsPntType over header table
 * DORBEFEN_OIPT, to the bean base class under ObjectTypes.otPointType; the constructor passes the
 * token on, and the properties read and write through the base's Get and Set without checks.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.PointType
{
    [UDOObject(ObjectTypes.otPointType)]
    public class PointType : UDOBean, IPointType
    {

        public PointType(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_InsPntType"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIPT"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_ClassCode { get { return Get<string>(); } set { Set(value); } }
    }
}
