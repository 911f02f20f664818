/*
 * Binds the inspection method user-defined object, DORBEFEN_InsMethod over header table
 * DORBEFEN_OIMT, to the bean base class; the constructor passes the token on, and the four
 * properties read and write through the base's Get and Set without checks.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.Method
{
    [UDOObject(ObjectTypes.MethodObject)]
    public class Method : UDOBean, IMethod
    {

        public Method(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_InsMethod"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIMT"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_ClassCode { get { return Get<string>(); } set { Set(value); } }
    }
}
