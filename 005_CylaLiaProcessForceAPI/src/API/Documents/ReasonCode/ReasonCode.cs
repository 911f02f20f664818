/*
 * Binds the reason code UDO as a plain Code-keyed record, with no child lines, lookups or
 * overrides beyond its UDO code and table name.
 */
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ReasonCode
{
    [UDOObject(ObjectTypes.ReasonCode, ObjectTypes.typeReasonCodes)]
    public class ReasonCode : UDOBean, IReasonCode
    {

        public ReasonCode(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ORSCD"; }
        }

        public override string TableName
        {
            // Returns the same string as UDOCode, but the two are separate overrides, so changing
            // the table name means editing this one as well.
            get { return "DORBEFEN_ORSCD"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ReasonCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ReasonDesc { get { return Get<string>(); } set { Set(value); } }
        public string U_ReasonGroup { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
