using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Reason
{
    [UDOObject(ObjectTypes.Reason)]
    public class Reason : UDOBean, IReason
    {

        public Reason(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Reason"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORSN"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_RsnCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RsnGrpCode { get { return Get<string>(); } set { Set(value); } }
    }
}
